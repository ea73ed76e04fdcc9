/*
 * Loads the app catalogue through ApiClient, keeps only the entries flagged update, and sorts each
 * one's appSettings newest version first. Any failure is shown to the user in an alert and yields
 * null.
 */
using elretec.API.Requests;
using elretec.API;
using elretec.Models;

namespace elretec.Helpers
{
    public class AppHelper()
    {
        public async Task<List<elretec.Models.App>> GetApps()
        {
            GetAppsRequest request = new GetAppsRequest();

            try
            {
                var response = await ApiClient.Dispatch(request);

                if (response == null) return null;
                var results = response.Content.Where(x => x.update).ToList();
                foreach (var item in results)
                {
                    // The comparison is numeric rather than string-based, and versions that fail
                    // to parse sort as 0.0. For example, "2.1", "10.0" and "beta" order as 10.0,
                    // 2.1, beta.
                    item.appSettings = item.appSettings?
                        .OrderByDescending(v => { Version.TryParse(v.version, out var ver); return ver ?? new Version(0, 0); })
                        .ToList();
                    
                }
                return results;
            }
            catch (Exception ex)
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Error - GetApps", ex.ToString(), "Ok");
                return null;
            }
        }

    }
}

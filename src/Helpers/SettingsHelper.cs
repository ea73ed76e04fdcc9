/*
 * Looks up one app setting by name through ApiClient and returns only the response content,
 * discarding the status and message. Any exception is reported in an alert dialog, and the method
 * then returns null.
 */
using elretec.API.Requests;
using elretec.Models;
using elretec.API;

namespace elretec.Helpers
{
    public class SettingsHelper()
    {
        public async Task<AppSetting?> GetAppSetting(string name)
        {
            GetAppSettingRequest request = new GetAppSettingRequest();
            request.Name = name;

            try
            {

                var response = await ApiClient.Dispatch(request);

                return response.Content;
            }
            catch (Exception ex)
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Error - GetAppSetting", ex.ToString(), "Ok");
                return null;
            }
        }
    }
}

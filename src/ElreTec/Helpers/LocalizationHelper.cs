/*
 * Fetches localization text from the API and looks it up by control and language. GetLocalizations
 * flattens each server record into per-language entries; LocalizationText searches the list held
 * in App.LocalizationRecords, which this class only reads.
 */
using elretec.API.Requests;
using elretec.Models;
using elretec.API;

namespace elretec.Helpers
{
    public class LocalizationHelper()
    {
        /// <summary>
        /// Returns null after showing an alert if the request or the loop throws.
        /// </summary>
        public async Task<List<LocalizationRecordLanguage>> GetLocalizations()
        {
            GetLocalizationsRequest request = new GetLocalizationsRequest();
            try
            {

                var response = await ApiClient.Dispatch(request);
                List<LocalizationRecordLanguage> localizationRecords = [];
                // A record with key K yields an English entry followed by an Espanol entry, both
                // keyed K, so the result has twice as many items as the response.
                foreach (var localizationRecord in response.Content)
                {
                    localizationRecords.Add(new LocalizationRecordLanguage()
                    {
                        Type = localizationRecord.type,
                        Description = localizationRecord.description,
                        ControlKey = localizationRecord.key,
                        LanguagePreference = "English",
                        LanguageText = localizationRecord.englishText
                    });

                    localizationRecords.Add(new LocalizationRecordLanguage()
                    {
                        Type = localizationRecord.type,
                        Description = localizationRecord.description,
                        ControlKey = localizationRecord.key,
                        LanguagePreference = "Espanol",
                        LanguageText = localizationRecord.spanishText
                    });
                }

                return localizationRecords;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised by a null Content, is shown to the user
                // through the current main page.
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Error - GetLocalizations", ex.Message, "Ok");
                return null;
            }
        }

        /// <summary>
        /// Linear scan that returns the first entry matching both key and language exactly; an
        /// unmatched pair or a null list gives an empty string.
        /// </summary>
        public string LocalizationText(string controlKey, string languagePreference)
        {
            if (elretec.App.LocalizationRecords != null)
            {
                foreach (var localizationRecord in App.LocalizationRecords)
                {
                    if (localizationRecord.ControlKey == controlKey && localizationRecord.LanguagePreference == languagePreference)
                        return localizationRecord.LanguageText;
                }
                return "";
            }
            else return "";
        }
    }
}

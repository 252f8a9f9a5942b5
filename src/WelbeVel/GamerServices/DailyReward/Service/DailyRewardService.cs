/*
 * Persists the daily reward progress, meaning the day count and the last reward time, through the
 * injected ILoadSave. It also offers a local clock and a simple online check. Times are written
 * and parsed with the en-GB culture, so the stored text reads back the same whatever the device
 * culture. LoadSave must be assigned before any load or save call.
 */
using System;
using WelbeVel.Utility;
using System.Globalization;
using UnityEngine;
using System.Net;
using System.IO;

namespace WelbeVel.GamerServices.DailyReward.Service
{
    [System.Serializable]
    public class DailyRewardService : IDailyRewardService
    {
        private const string REWARDED_DAY_PREFIX = "REWARDED_DAY_PREFIX";
        private const string LAST_REWARDED_TIME_PREFIX = "LAST_REWARDED_TIME_PREFIX";

        private ILoadSave loadSave;
        public ILoadSave LoadSave
        {
            get
            {
                return loadSave;
            }
            set
            {
                loadSave = value;
            }
        }

        public int LoadCurrentDay()
        {
            return loadSave.GetInt(REWARDED_DAY_PREFIX, 0);
        }

        public DateTime LoadLastRewardedDay()
        {
            // With no stored value the default is DateTime.MinValue as text, which parses back to
            // MinValue, the value the controller reads as never rewarded.
            return DateTime.Parse(loadSave.GetString(LAST_REWARDED_TIME_PREFIX, DateTime.MinValue.ToString(CultureInfo.CreateSpecificCulture("en-GB"))), CultureInfo.CreateSpecificCulture("en-GB"));
        }

        public void SaveCurrentDay(int day)
        {
            loadSave.SetInt(REWARDED_DAY_PREFIX, day);
        }

        public void SaveLastRewardedDay(DateTime time)
        {
            loadSave.SetString(LAST_REWARDED_TIME_PREFIX, time.ToString(CultureInfo.CreateSpecificCulture("en-GB")));
        }

        public DateTime GetSecureTime()
        {
            DateTime dt = DateTime.Now;

            return dt;
        }

        public bool CheckInternetConnectivity()
        {
            // Online means the fetched page's opening text contains a fixed marker; an empty
            // result means the request failed or returned no success status.
            var htmlCode = GetHtmlFromUrl("http://google.com");
            if (htmlCode == string.Empty)
            {
                return false;
            }
            if (!htmlCode.Contains("schema.org/WebPage"))
            {
                return false;
            }
            return true;
        }

        private string GetHtmlFromUrl(string resource)
        {
            var result = string.Empty;

            var req = (HttpWebRequest)HttpWebRequest.Create(resource);

            // Both limits are 4.5 seconds, given in milliseconds.
            req.Timeout = 4500;
            req.ReadWriteTimeout = 4500;


            try
            {
                using (var response = (HttpWebResponse)req.GetResponse())
                {
                    // Accepts status codes 200 through 298.
                    var isSuccess = (int)response.StatusCode < 299 &&
                                    (int)response.StatusCode >= 200;
                    if (isSuccess)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            // cap at 80 characters
                            var cs = new char[80];
                            // A single Read may return fewer than 80 characters; the unfilled
                            // slots stay '\0' and are still appended.
                            reader.Read(cs, 0, cs.Length);
                            foreach (var ch in cs)
                            {
                                result += ch;
                            }
                        }

                    }
                }
            }
            catch
            {
                // Any exception, timeouts included, reads as offline.
                return string.Empty;
            }

            return result;
        }
    }
}

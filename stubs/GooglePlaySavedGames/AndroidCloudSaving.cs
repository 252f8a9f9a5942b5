// Stand-in for the Google Play saved-games service (AndroidCloudSaving): no player is signed in, so every call fails and progress stays local.
using System;
using System.Collections.Generic;

namespace WelbeVel.Cloud
{
    public class AndroidCloudSaving : IPlatformCloud
    {
        public void Load(string name, Action<SaveInfo> dataLoaded)
        {
            if (dataLoaded != null)
            {
                dataLoaded(null);
            }
        }

        public void Save(string name, SaveInfo savedData, Action<bool> dataSaved)
        {
            if (dataSaved != null)
            {
                dataSaved(false);
            }
        }

        public void GetAvailableSaves(Action<List<SaveMeta>> availableSaves)
        {
            if (availableSaves != null)
            {
                availableSaves(new List<SaveMeta>());
            }
        }

        public void Delete(string name, Action<bool> dataDeleted)
        {
            if (dataDeleted != null)
            {
                dataDeleted(false);
            }
        }
    }
}

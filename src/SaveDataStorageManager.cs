/*
 * Manages one XML save file in a storage container on a device the user chooses. ObtainDevice
 * opens the selector asynchronously; its callback sets Ready once a choice comes back, and sets
 * CanSave only when a connected device was chosen. SaveGame, LoadGame and FileExists do nothing,
 * or return false, until both flags are true. They open the container synchronously and swallow
 * every exception, so a failure leaves Data as it was.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace cog
{
    class SaveDataStorageManager
    {
        public bool Ready = false, CanSave = false;
        /// <summary>
        /// Stays null until ClearData or a successful LoadGame sets it.
        /// </summary>
        public SavedData Data = null;
        StorageDevice device = null;
        PlayerIndex index;
        /// <summary>
        /// The container and file names used by every save, load and existence check.
        /// </summary>
        private string conName = "Darkened Light - Save Data", saveName = "save_data.xml";

        public void ObtainDevice(PlayerIndex index)
        {
            Ready = false;
            CanSave = false;
            this.index = index;
            // The state string is checked in the callback to match this request.
            StorageDevice.BeginShowSelector(index, showSelectorCallback, "storage");
        }

        public StorageContainer OpenContainer(string Name)
        {
            // Begin and End are paired at once, so this blocks until the container is open.
            return device.EndOpenContainer(device.BeginOpenContainer(Name, null, null));
        }

        public void ClearData()
        {
            Data = new SavedData();
        }

        public void SaveGame()
        {
            if (!CanSave || !Ready)
                return;

            try
            {
                using (StorageContainer c = OpenContainer(conName))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(SavedData));
                    
                    // FileMode.Create replaces any earlier save file.
                    using (Stream stream = c.OpenFile(saveName, FileMode.Create))
                        ser.Serialize(stream, Data);
                }
            }
            catch (Exception)
            {
                // nevermind
            }
        }

        public bool FileExists()
        {
            if (!CanSave || !Ready)
                return false;

            try
            {
                using (StorageContainer c = OpenContainer(conName))
                {
                    return c.FileExists(saveName);
                }
            }
            catch (Exception)
            {
                // nevermind
                return false;
            }
        }

        public void LoadGame()
        {
            if (!CanSave || !Ready)
                return;

            try
            {
                using (StorageContainer c = OpenContainer(conName))
                {
                    if (c.FileExists(saveName))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(SavedData));

                        using (Stream stream = c.OpenFile(saveName, FileMode.Open))
                            Data = ser.Deserialize(stream) as SavedData;
                    }
                }
            }
            catch (Exception)
            {
                // nevermind
            }
        }

        private void showSelectorCallback(IAsyncResult result)
        {
            if (result.AsyncState as string == "storage")
            {
                device = StorageDevice.EndShowSelector(result);
                // A cancelled or disconnected choice still turns Ready true so callers stop
                // waiting, but saving stays off.
                if (device == null || !device.IsConnected)
                {
                    CanSave = false;
                    Ready = true;
                    return;
                }

                CanSave = true;
                Ready = true;
            }
        }
    }
}

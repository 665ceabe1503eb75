using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ADuC7038Controls
{
    /// <summary>	Keeps the most recently used files and stores them in the registry. </summary>

    public class MRUFileManager
    {
        private const string fileListValue = "FileList";

        private string registrySubkey;
        private List<string> fileList = new List<string>();

        /// <summary>	Reads the stored file list and has the client display each file. </summary>
        ///
        /// <param name="client">        	The client that displays the files. </param>
        /// <param name="comboBox">      	The combo box that lists the files. </param>
        /// <param name="registrySubkey">	The subkey under HKEY_CURRENT_USER that holds the list. </param>

        public void Initialize(IMRUFileClient client, ComboBox comboBox, string registrySubkey)
        {
            this.registrySubkey = registrySubkey;

            RegistryKey programSubkey = Registry.CurrentUser.CreateSubKey(registrySubkey);
            string[] fileNames = (string[])programSubkey.GetValue(fileListValue, new string[0]);
            programSubkey.Close();

            // The client adds each new name back through Add, in stored order.
            foreach (string fileName in fileNames)
                client.DisplayMRUFile(fileName, comboBox, this);
        }

        /// <summary>	Records a file once, at the end of the list. </summary>
        ///
        /// <param name="fileName">	The file path/name. </param>

        public void Add(string fileName)
        {
            if (!fileList.Contains(fileName))
                fileList.Add(fileName);
        }

        /// <summary>	Drops a file from the list. </summary>
        ///
        /// <param name="fileName">	The file path/name. </param>

        public void Remove(string fileName)
        {
            fileList.Remove(fileName);
        }

        /// <summary>	Writes the list to the registry in place of the old one. </summary>

        public void StoreMRUFileList()
        {
            RegistryKey programSubkey = Registry.CurrentUser.CreateSubKey(registrySubkey);
            programSubkey.SetValue(fileListValue, fileList.ToArray());
            programSubkey.Close();
        }
    }
}

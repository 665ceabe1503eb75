using System.Windows.Forms;

namespace ADuC7038Controls
{
    /// <summary>	A client that displays the most recently used files. </summary>

    public interface IMRUFileClient
    {
        /// <summary>	Displays a most recently used file. </summary>
        ///
        /// <param name="fileName">  	The file path/name. </param>
        /// <param name="comboBox">  	The combo box that lists the files. </param>
        /// <param name="mruManager">	The most recently used file manager. </param>

        void DisplayMRUFile(string fileName, ComboBox comboBox, MRUFileManager mruManager);
    }
}

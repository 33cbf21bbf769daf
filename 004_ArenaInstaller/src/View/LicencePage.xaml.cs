/*
 * Displays the licence: the page takes the shared view model as its data context, then loads an
 * RTF resource string into its rich text box.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using ArenaInstaller.ViewModel;
using ArenaInstaller.Properties;
using System.IO;

namespace ArenaInstaller.View
{
    public partial class LicencePage : UserControl
    {
        public LicencePage(RootViewModel viewModel)
        {
	        DataContext = viewModel;
            InitializeComponent();
            // The range spans the whole document, so Load replaces everything the box held.
            TextRange licenceText = new TextRange(richTextBox.Document.ContentStart,richTextBox.Document.ContentEnd);
            using (MemoryStream licStream = new MemoryStream())
            using (StreamWriter licWriter = new StreamWriter(licStream))
            {
                licWriter.Write(ArenaInstaller.Properties.Resources.Belrirel_EULA);
                licWriter.Flush();
                // After the flush the stream sits at its end, so it must be rewound or Load would
                // read no data.
                licStream.Seek(0, SeekOrigin.Begin);
                licenceText.Load(licStream, DataFormats.Rtf);
            }
        }
    }
}

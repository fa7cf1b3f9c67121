/*
 * WPF user control code-behind whose two click handlers each hand a fixed web address to the
 * operating system for opening.
 */
using System.Diagnostics;
using System.Windows.Controls;
using VisualComponents.UX.Shared;
using Caliburn.Micro;
using System.Windows;
using Microsoft.Win32;

namespace PreProcessorAddon
{
    public partial class PreProcessorView : UserControl
    {
        public PreProcessorView()
        {
            // Loads the XAML-defined content and must run before any of its named elements are
            // used.
            InitializeComponent();
        }
        private void DownloadNewVersion_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http:\\www.vendor-site.example/download/lizenzen/");
        }
        
        private void VisitLANLARELHomepage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http:\\www.vendor-site.example");
        }

      
    }

}

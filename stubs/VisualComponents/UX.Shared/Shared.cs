// Stand-in for the Visual Components host UI library (VisualComponents.UX.Shared): only the members the add-on uses; message boxes write to the console.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace VisualComponents.UX.Shared
{
    public class ExtendedToggleButton : ToggleButton
    {
    }

    /// <summary>
    /// No window is shown: the text goes to the console. Show(string, bool) uses no WPF type, so
    /// it also runs where WPF is missing.
    /// </summary>
    public static class VcMessageBox
    {
        public static void Show(string message, bool modal)
        {
            Console.WriteLine(message);
        }

        public static void Show(string message, string caption, MessageBoxButton button, MessageBoxImage image, bool modal)
        {
            Console.WriteLine(caption + ": " + message);
        }
    }

    public interface IActionItem
    {
        void Execute();
    }

    public class ActionItem : IActionItem
    {
        public ActionItem(string id, string displayName, string icon)
        {
        }

        public virtual void Execute()
        {
        }
    }

    public enum PanePosition
    {
        Left
    }

    public interface IDockableScreen
    {
        string PanelId { get; }
        bool IsVisible { get; }
    }

    public class DockableScreen : IDockableScreen
    {
        public string PanelId { get; set; }
        public string DisplayName { get; set; }
        public string ContextFilter { get; set; }
        public bool IsPinned { get; set; }
        public bool IsVisible { get; set; }
        public PanePosition DesiredPanePosition { get; set; }
    }

    public interface IDockAwareWindowManager
    {
        IEnumerable<IDockableScreen> DockPanels { get; }
        void SetScreenVisibility(IDockableScreen screen, bool visible);
    }
}

/*
 * Exported through MEF as an action item that toggles the docked panel with id "PreProcessorView",
 * using a window manager taken from the Caliburn.Micro IoC container in the constructor.
 */
using System.Linq;
using VisualComponents.UX.Shared;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Caliburn.Micro;

namespace PreProcessorAddon
{
    [Export(typeof(IActionItem))]
    public class PreProcessorActionItem : ActionItem
    {
        public PreProcessorActionItem() : base("LANLARELPreProcess", "Programm importieren", "rProgramImportTools")
        { windowManager = IoC.Get<IDockAwareWindowManager>(null); }

        IDockAwareWindowManager windowManager;

        public override void Execute()
        {
            // First() throws InvalidOperationException if no docked panel with that id exists.
            IDockableScreen panel = (from n in windowManager.DockPanels
                                  where n.PanelId == "PreProcessorView"
                                  select n).First();

            if (panel.IsVisible) windowManager.SetScreenVisibility(panel, false);
            else windowManager.SetScreenVisibility(panel, true);
        }
    }
}

// Stand-in for the DockPanelSuite theme package that the registry does not serve: a theme with the
// factories of a new DockPanel's default theme.
using System.Reflection;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2015LightTheme : ThemeBase
    {
        public VS2015LightTheme()
        {
            using (DockPanel panel = new DockPanel())
                foreach (PropertyInfo factory in typeof(DockPanelExtender).GetProperties())
                    factory.SetValue(Extender, factory.GetValue(panel.Theme.Extender));
        }
    }
}

using SMath.Manager;

namespace ComboBoxListRegion
{
    /// <summary>
    /// The plug-in class that the host loads: it offers the region in the Insert menu and makes it
    /// for the worksheet file.
    /// </summary>
    public class ComboBoxListPlugin : IRegionPlugin
    {
        public string RegionName
        {
            get { return "Drop-down / list box"; }
        }

        public string RegionTypeName
        {
            get { return "comboboxlist"; }
        }

        public RegionBase CreateNewRegion(SessionProfile sessionProfile)
        {
            return new ComboBoxListRegion(sessionProfile);
        }
    }
}

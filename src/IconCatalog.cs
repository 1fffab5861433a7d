using System.ComponentModel;
using System.Drawing;

namespace IconResources
{
    public static class IconCatalog
    {
        /// <summary>
        /// The plug-in's icon: the same one that the reassign dialog shows.
        /// </summary>
        public static Icon GetIcon()
        {
            return (Icon)new ComponentResourceManager(typeof(ZenviLia.toUserform)).GetObject("$this.Icon");
        }
    }
}

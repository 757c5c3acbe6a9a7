// Stand-in for the phone's Microsoft.WindowsCE.Forms: only the screen orientation that Meshes reads.
// It keeps the orientation itself (there is no screen to turn); it starts upright, at Angle0.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public static class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation { get; set; }
    }
}

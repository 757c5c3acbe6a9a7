using System.Windows.Forms;
using Microsoft.WindowsMobile.DirectX;
using Microsoft.WindowsMobile.DirectX.Direct3D;

namespace Meshes
{
	/// <summary>
	/// Summary description for Form2.
	/// </summary>
	partial class Form2
	{
		private System.Windows.Forms.MainMenu mainMenu1;
	}
}

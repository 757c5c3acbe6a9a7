/*
 * Builds the component container and the main menu field declared in the other part of Form2 when
 * InitializeComponent runs.
 */
using System.Windows.Forms;
using Microsoft.WindowsMobile.DirectX;
using Microsoft.WindowsMobile.DirectX.Direct3D;

using System.ComponentModel;


namespace Meshes
{
	/// <summary>
	/// Summary description for Form2.
	/// </summary>
	partial class Form2
	{
		private System.ComponentModel.IContainer components;

		#region Component Initialization
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
		}
		#endregion

		public Form2()
		{
		}
	}
}

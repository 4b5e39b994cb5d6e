/*
 * Code-behind for a 3D cube figure that loads its XAML content and saves or restores itself
 * through the Figure3D base property helpers. It writes no cube-specific values of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figure3Ds {
	/// <summary>
	/// Cube.xaml 的交互逻辑
	/// </summary>
	public partial class Cube : Figure3D
    {
        public Cube()
        {
            InitializeComponent();
        }

        #region ISavable
        public override SaveInfo GetObjectData()
        {
            // The assembly-qualified type name is stored so the saved record identifies Cube as
            // the type to recreate.
            var info = new SaveInfo(typeof(Cube).AssemblyQualifiedName);
            SaveBaseProperties(info);
            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            LoadBaseProperties(info);
        }
        #endregion ISavable
    }
}

// Stand-in for the NuGenEQML MathML equation control (Genetibase.MathX), which no registry serves. It keeps the
// MathML document it was loaded with, lets its builder insert typed characters as MathML tokens, and shows the
// MathML text on Refresh. It renders no formula.
using System.Windows.Controls;
using System.Xml.Linq;

namespace Genetibase.MathX
{
    /// <summary>
    /// A control that holds a MathML document and shows its text.
    /// </summary>
    public class NuGenEQML : ContentControl
    {
        private const string EmptyMath = "<math xmlns=\"http://www.w3.org/1998/Math/MathML\"></math>";

        public NuGenEQML()
        {
            uiMenu = new EquationMenu(this);
            pub_LoadXML(EmptyMath);
        }

        /// <summary>
        /// The editing menu, whose builder inserts characters into the document.
        /// </summary>
        public readonly EquationMenu uiMenu;

        /// <summary>
        /// The MathML document being edited.
        /// </summary>
        public XDocument Document { get; private set; }

        /// <summary>
        /// Replaces the document with the given MathML text and shows it.
        /// </summary>
        public void pub_LoadXML(string mathML)
        {
            Document = XDocument.Parse(mathML);
            Refresh();
        }

        /// <summary>
        /// Shows the document's current MathML text.
        /// </summary>
        public void Refresh()
        {
            Content = Document.Root.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>
    /// The editing menu of <see cref="NuGenEQML"/>.
    /// </summary>
    public class EquationMenu
    {
        internal EquationMenu(NuGenEQML owner)
        {
            builder_ = new EquationBuilder(owner);
        }

        public readonly EquationBuilder builder_;
    }

    /// <summary>
    /// Inserts typed characters at the end of the document: digits and '.' as &lt;mn&gt;, letters as &lt;mi&gt;,
    /// anything else as &lt;mo&gt;.
    /// </summary>
    public class EquationBuilder
    {
        private readonly NuGenEQML _owner;

        internal EquationBuilder(NuGenEQML owner)
        {
            _owner = owner;
        }

        public void InsertChar(char c)
        {
            var root = _owner.Document.Root;
            var token = char.IsDigit(c) || c == '.' ? "mn" : char.IsLetter(c) ? "mi" : "mo";
            root.Add(new XElement(root.Name.Namespace + token, c.ToString()));
        }
    }
}

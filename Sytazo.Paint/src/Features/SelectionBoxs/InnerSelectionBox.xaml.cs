/*
 * Holds the elements this selection box has picked in a plain backing field; the property adds no
 * validation or change notification, so readers only see updates when they read it again.
 */
using System.Collections.Generic;
using System.Windows;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.SelectionBoxs;


namespace Sytazo.Paint.Features.SelectionBoxs
{
    // ReSharper disable once InheritdocConsiderUsage
    // ReSharper disable once RedundantExtendsListEntry
    public partial class InnerSelectionBox : BoardUnitBox, IInnerSelectionBox
    {
        public InnerSelectionBox()
        {
            InitializeComponent();
        }


        private IList< Element > _selectedElements;

        /// <summary>
        /// 由这个选择框识别、选择的包含一个或多个元素。
        /// </summary>
        public IList< Element > SelectedElements
        {
            get => _selectedElements;
            // The list reference is stored as given, not copied, so later changes made through it
            // by the caller show up here too.
            set => _selectedElements = value;
        }
    }
}

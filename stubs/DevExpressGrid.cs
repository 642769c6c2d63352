// Stand-in for the DevExpress WPF grid (GridControl, GridColumn, TableView), which no registry
// here serves. It is built on WPF's own DataGrid.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Xpf.Core;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// The grid's view settings.
    /// </summary>
    public class TableView
    {
        public bool AllowEditing { get; set; } = true;
        public bool ShowGroupPanel { get; set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    public class GridControl : DataGrid
    {
        private TableView view;

        public GridControl()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
        }

        public TableView View
        {
            get => view;
            set { view = value; IsReadOnly = value != null && !value.AllowEditing; }
        }
    }

    /// <summary>
    /// A column bound to FieldName: a check box for a true/false field, else a text; or the
    /// column's CellTemplate when it has one.
    /// </summary>
    public class GridColumn : DataGridTemplateColumn
    {
        public string FieldName { get; set; }

        public bool ReadOnly { get => IsReadOnly; set => IsReadOnly = value; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || string.IsNullOrEmpty(FieldName))
                return base.GenerateElement(cell, dataItem);
            var value = dataItem?.GetType().GetProperty(FieldName)?.GetValue(dataItem);
            if (value is bool)
            {
                var check = new CheckBox { IsEnabled = !IsReadOnly && !(DataGridOwner?.IsReadOnly ?? false) };
                check.SetBinding(CheckBox.IsCheckedProperty, new Binding(FieldName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                return check;
            }
            var text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding(FieldName) { Mode = BindingMode.OneWay });
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}

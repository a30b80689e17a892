/*
 * Builds the whole window in code and hands every piece of data and every action to a
 * MainWindowViewModel set as the DataContext, so each binding below names only a property path and
 * resolves against that one object. The constructor lays out a top bar of command buttons and
 * status marks, a left settings panel, and a three-column grid of two barcode lists and the upload
 * log. The small static helpers Bind, Command, Field and Column keep each control's creation and
 * binding to one expression.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using RFIDReaderTC.Commons;
using RFIDReaderTC.ViewModel;

namespace RFIDReaderTC
{
    /// <summary>
    /// 主窗口：built in code, every control bound to the MainWindowViewModel (its DataContext).
    /// </summary>
    public class MainWindow : Window
    {
        /// <summary>上传记录</summary>
        public RichTextBox Mesg;

        public MainWindow()
        {
            // The view model receives the window before any control exists, so Mesg is still null
            // while its constructor runs.
            MainWindowViewModel vm = new MainWindowViewModel(this);
            // Child controls inherit this DataContext, which is why none of the bindings below
            // sets a Source.
            DataContext = vm;
            Title = "RFID读取站";
            Width = 1280;
            Height = 720;

            // 顶部：命令按钮和状态灯
            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
            // The command property names must match the view model's; a wrong name gives a binding
            // error, not a compile error, and leaves the button with no command.
            bar.Children.Add(Command("菜单", "ButtonMenuViewCommand"));
            bar.Children.Add(Command("连接读取器", "ButtonConnectCommand"));
            bar.Children.Add(Command("开始读取", "ButtonReadOpenCommand"));
            bar.Children.Add(Command("停止读取", "ButtonReadCloseCommand"));
            bar.Children.Add(Command("添加记录", "ButtonAddCommand"));
            // Only the fill of this dot changes with ReadIsOpen; its size and margin stay fixed.
            bar.Children.Add(Bind(new Ellipse { Width = 20, Height = 20, Margin = new Thickness(10, 4, 4, 4) }, Shape.FillProperty, "ReadIsOpen", new EllipseFillConverter()));
            // These labels keep fixed text and show state only through their foreground colour,
            // produced by the converter from the bound value.
            bar.Children.Add(Bind(new TextBlock { Text = "调度服务", Margin = new Thickness(10) }, TextBlock.ForegroundProperty, "DispatchState", new ReadRunTextConverter()));
            bar.Children.Add(Bind(new TextBlock { Text = "读取器", Margin = new Thickness(10) }, TextBlock.ForegroundProperty, "ReaderState", new ReadRunTextConverter()));
            bar.Children.Add(Bind(new TextBlock { Text = "人工操作", Margin = new Thickness(10) }, TextBlock.ForegroundProperty, "ReaderPerson", new RunTextConverter()));

            // 左侧：配置，由MenuView展开或折叠
            StackPanel menu = new StackPanel { Width = 220, Margin = new Thickness(4) };
            // When MenuView is false the converter gives Collapsed, so the panel takes no space
            // and the grid widens into it.
            Bind(menu, VisibilityProperty, "MenuView", new BooleanToVisibilityConverter());
            // Creates eight power fields bound to Antenna1 through Antenna8; each also passes
            // typed characters to the view model's handler before the text changes.
            for (int i = 1; i <= 8; i++)
                Field(menu, "天线" + i + "功率", "Antenna" + i).PreviewTextInput += vm.TextBox_PreviewTextInput;
            Field(menu, "读取器IP", "ReadUrl");
            Field(menu, "上传地址", "UploadPath");
            Field(menu, "调度地址", "DispatchPath");
            Field(menu, "LED地址", "LEDPath");
            menu.Children.Add(Command("保存配置", "ButtonSaveCommand"));

            // 中间：箱条码、表条码和上传记录
            Mesg = new RichTextBox(vm.RichText) { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Grid grid = new Grid();
            // Array order sets the column order: box list, goods list, then the log.
            UIElement[] columns = { Column("LbTagsCount", "TagInfos"), Column("LbGoodsTagsCount", "GoodsTagInfos"), Mesg };
            for (int i = 0; i < columns.Length; i++)
            {
                // A default ColumnDefinition is one star wide, so the three columns always share
                // the width equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                Grid.SetColumn(columns[i], i);
                grid.Children.Add(columns[i]);
            }

            // Children dock in the order added: the bar takes the full top width first, the menu
            // the left side below it, and the grid, as the undocked last child, fills what
            // remains.
            DockPanel root = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            DockPanel.SetDock(menu, Dock.Left);
            root.Children.Add(bar);
            root.Children.Add(menu);
            root.Children.Add(grid);
            Content = root;
        }

        /// <summary>
        /// A null converter passes values unchanged; returning the element lets callers create,
        /// bind and add a control in one expression.
        /// </summary>
        static T Bind<T>(T element, DependencyProperty property, string path, IValueConverter converter = null) where T : FrameworkElement
        {
            element.SetBinding(property, new Binding(path) { Converter = converter });
            return element;
        }

        /// <summary>
        /// Binding Command lets the view model's command decide whether the button is enabled
        /// through its CanExecute.
        /// </summary>
        static Button Command(string text, string command)
        {
            return Bind(new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) }, Button.CommandProperty, command);
        }

        /// <summary>
        /// Adds the label and then the box, so each label sits above its field in a vertical panel;
        /// the box is returned so the caller can attach handlers. TextBox.Text binds two-way by
        /// default and writes back when the box loses focus.
        /// </summary>
        static TextBox Field(Panel panel, string label, string path)
        {
            panel.Children.Add(new TextBlock { Text = label });
            TextBox box = Bind(new TextBox(), TextBox.TextProperty, path);
            panel.Children.Add(box);
            return box;
        }

        /// <summary>计数和条码列表：序号由IndexConverter给出</summary>
        static DockPanel Column(string countPath, string itemsPath)
        {
            // Items come from the bound collection and must expose Tag and Count, which the
            // columns below read by name.
            ListView list = Bind(new ListView(), ItemsControl.ItemsSourceProperty, itemsPath);
            GridView view = new GridView();
            // With no path, the value handed to IndexConverter is the row's own ListViewItem,
            // found as the cell's nearest such ancestor, and the ListView is passed as the
            // parameter.
            view.Columns.Add(new GridViewColumn { Header = "序号", DisplayMemberBinding = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListViewItem), 1), Converter = new IndexConverter(), ConverterParameter = list } });
            view.Columns.Add(new GridViewColumn { Header = "条码", DisplayMemberBinding = new Binding("Tag") });
            view.Columns.Add(new GridViewColumn { Header = "次数", DisplayMemberBinding = new Binding("Count") });
            list.View = view;
            // Docked at the top, the count stays visible while the list below fills the rest of
            // the column and scrolls.
            TextBlock count = Bind(new TextBlock { Margin = new Thickness(4) }, TextBlock.TextProperty, countPath);
            DockPanel column = new DockPanel();
            DockPanel.SetDock(count, Dock.Top);
            column.Children.Add(count);
            column.Children.Add(list);
            return column;
        }
    }
}

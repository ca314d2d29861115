/*
 * Settings page that loads the shared system configuration into its controls, lets the user edit
 * them, and writes them back on save. LoadSysConfig fills the controls while the IsSysLoad flag is
 * set, so the selection-changed handlers neither overwrite loaded values nor redraw mid-load, and
 * then redraws the three sample lines. btnSave_Click reverses that mapping control by control and
 * saves. The sample lines are restyled by preview, which reads each combo box's chosen item
 * through GetComboxValue. Actions on the parent window (altimeter cell count, curve cache reset,
 * color bar reload) run only when ParentWindow has been set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;

namespace QuaneRo
{
    /// <summary>
    /// PageSoftSet.xaml 的交互逻辑
    /// </summary>
    public partial class PageSoftSet : Page, IParentWin
    {
        /// <summary>
        /// 系统是否正在读取配置
        /// </summary>
        private bool IsSysLoad=false;
        /// <summary>
        /// 父级窗体
        /// </summary>
        private MainWindow _parentWin;
        /// <summary>
        /// 父级窗体
        /// </summary>
        public MainWindow ParentWindow { get { return _parentWin; } set { _parentWin = value; } }

        /// <summary>
        /// 系统配置
        /// </summary>
        private Base.BLL.SysConfig sysCfg = Base.BLL.SysConfig.GetInstence();

        public PageSoftSet()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes into the named controls that the
            // XAML creates.
            LoadSysConfig();
        }

        /// <summary>
        /// Applies the altimeter selection straight to the parent window's altimeter without saving
        /// it to the configuration; any exception is swallowed with no message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The combo index itself is the value sent, so the third item sets 2.
                int setVal = this.cmbAltiNum.SelectedIndex;

                if (null != _parentWin)
                {
                    _parentWin.MyAltimeter.CellNum = setVal;
                }


                // The success message appears only when CellNum reads back equal to the requested
                // index. Without a parent window, or with a setter that rejects or changes the
                // value, no message appears.
                if (_parentWin?.MyAltimeter.CellNum == setVal)
                {
                    MessageBox.Show("设置成功", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears three curve caches on the parent window. Only the result of the first reset
        /// decides whether the confirmation shows, and nothing happens when no parent window is
        /// set.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            if (null != _parentWin)
            {
                bool isReset = _parentWin.ResetCurveVar(0);
                _parentWin.ResetCurveVar41(0);
                _parentWin.ResetCurveVar46(0);
                if (isReset)
                {
                    MessageBox.Show("曲线报表缓存已重置！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Copies every control into the shared configuration object and then saves it. An
        /// exception at any step stops the remaining assignments and shows the error text instead.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                sysCfg.AltiType = cmbAltiNum.SelectedIndex;
                // LoadSysConfig shows this value with the N0 format, which adds group separators,
                // so in a culture that groups with commas 10000 appears as 10,000; the commas are
                // removed before conversion.
                string str = cmbNum.Text.Replace(",", "");
                sysCfg.CurveMaxPoint = Base.Helper.Safe.ToInt(str);
                sysCfg.WinRefreshInterval = Base.Helper.Safe.ToInt(txtRefreshInterval.Text);
                sysCfg.MapReplayInterval = Base.Helper.Safe.ToInt(txtReplayInterval.Text);
                sysCfg.MapReplayType = cmbReplayType.SelectedIndex;
                sysCfg.MapReplayPointNum = Base.Helper.Safe.ToInt(txtReplayPointNum.Text);
                sysCfg.MapPointSize = Base.Helper.Safe.ToInt(cmbPointSize.Text);
                // The brush's text form, such as #FFFF0000, is stored so that BrushConverter can
                // parse it back in LoadSysConfig.
                sysCfg.MapPointColor = recPointColor.Fill.ToString();
                sysCfg.MapLineColor = lineColor.Fill.ToString();
                // The thickness is taken from the selected item's displayed text or Tag via
                // GetComboxValue, and LoadSysConfig turns it back into an index with
                // GetCmbStorkIndex.
                sysCfg.MapLineThickness = Base.Helper.Safe.ToInt(GetComboxValue(lineThickness.SelectedValue));
                // The dash style is saved as the item index, and LoadSysConfig restores it by
                // converting that string straight back into SelectedIndex.
                sysCfg.MapLineDashStyle = lineDash.SelectedIndex.ToString();
                sysCfg.MapLineColor2 = lineColor2.Fill.ToString();
                sysCfg.MapLineThickness2 = Base.Helper.Safe.ToInt(GetComboxValue(lineThickness2.SelectedValue));
                sysCfg.MapLineDashStyle2 = lineDash2.SelectedIndex.ToString();
                sysCfg.MapLineColor3 = lineColor3.Fill.ToString();
                sysCfg.MapLineThickness3 = Base.Helper.Safe.ToInt(GetComboxValue(lineThickness3.SelectedValue));
                sysCfg.MapLineDashStyle3 = lineDash3.SelectedIndex.ToString();


                // ReloadColorBar runs only after a successful save, and only when a parent window
                // is set.
                if (sysCfg.SaveConfig())
                {
                    _parentWin?.ReloadColorBar();
                    MessageBox.Show("配置已保存", "系统提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("配置保存失败", "错误提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("配置保存异常" + ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Discards unsaved edits by reloading the stored configuration. The confirmation still
        /// appears when filling the controls failed, after that failure's own warning.
        /// </summary>
        private void btnRead_Click(object sender, RoutedEventArgs e)
        {
            LoadSysConfig();
            MessageBox.Show("配置已加载", "系统提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void LoadSysConfig()
        {
            // LoadConfig runs outside the try, so an exception from it reaches the caller instead
            // of the warning box below.
            sysCfg.LoadConfig();
            try
            {
                // Setting the indexes below raises SelectionChanged events. With the flag set, the
                // replay-type handler keeps the loaded point count and interval instead of
                // replacing them with its presets, and the line handlers skip their per-change
                // redraw.
                IsSysLoad = true;

                cmbAltiNum.SelectedIndex = sysCfg.AltiType;
                // N0 gives group separators and no decimals, which btnSave_Click strips again.
                cmbNum.Text = sysCfg.CurveMaxPoint.ToString("N0");
                txtRefreshInterval.Text = sysCfg.WinRefreshInterval.ToString();
                txtReplayInterval.Text = sysCfg.MapReplayInterval.ToString();
                cmbReplayType.SelectedIndex = sysCfg.MapReplayType;
                txtReplayPointNum.Text = sysCfg.MapReplayPointNum.ToString();
                cmbPointSize.Text = sysCfg.MapPointSize.ToString();
                recPointColor.Fill = (SolidColorBrush)new BrushConverter().ConvertFromString(sysCfg.MapPointColor);

                //线条1
                lineColor.Fill = (SolidColorBrush)new BrushConverter().ConvertFromString(sysCfg.MapLineColor);
                // Turns the stored thickness into a combo index, for example 3 into index 2.
                lineThickness.SelectedIndex = GetCmbStorkIndex(sysCfg.MapLineThickness);
                lineDash.SelectedIndex = Base.Helper.Safe.ToInt(sysCfg.MapLineDashStyle);
                //线条2
                lineColor2.Fill = (SolidColorBrush)new BrushConverter().ConvertFromString(sysCfg.MapLineColor2);
                lineThickness2.SelectedIndex = GetCmbStorkIndex(sysCfg.MapLineThickness2);
                lineDash2.SelectedIndex = Base.Helper.Safe.ToInt(sysCfg.MapLineDashStyle2);
                //线条3
                lineColor3.Fill = (SolidColorBrush)new BrushConverter().ConvertFromString(sysCfg.MapLineColor3);
                lineThickness3.SelectedIndex = GetCmbStorkIndex(sysCfg.MapLineThickness3);
                lineDash3.SelectedIndex = Base.Helper.Safe.ToInt(sysCfg.MapLineDashStyle3);

                IsSysLoad = false;

            }
            catch (Exception eor)
            {
                // Cleared here as well; otherwise every later selection change would be ignored
                // after a failed load.
                IsSysLoad = false;
                MessageBox.Show("界面加载配置异常" + eor.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // The sample lines are refreshed once after loading, whether it succeeded or not,
            // because the handlers skipped them while the flag was set.
            preview();
            preview(2); 
            preview(3);
        }

        /// <summary>
        /// 下拉选择监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbReplayType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skipped during LoadSysConfig so that the loaded values are kept.
                if (IsSysLoad)
                {
                    return;
                }

                // Matches on the selected item's displayed text. Each of the four known modes
                // fills in a preset point count and interval, for example the first sets 300
                // points at 250, and any other text leaves both boxes unchanged. A null selection
                // or an item that is not a ComboBoxItem throws here, and the exception is
                // swallowed.
                switch (((ComboBoxItem)cmbReplayType.SelectedValue).Content.ToString())
                {
                    case "自动":
                        txtReplayPointNum.Text = "300";
                        txtReplayInterval.Text = "250";
                        break;
                    case "同步":
                        txtReplayPointNum.Text = "200";
                        txtReplayInterval.Text = "1000";
                        break;
                    case "快放":
                        txtReplayPointNum.Text = "200";
                        txtReplayInterval.Text = "100";
                        break;
                    case "慢放":
                        txtReplayPointNum.Text = "100";
                        txtReplayInterval.Text = "1000";
                        break;
                    default:
                        break;
                }


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens a Windows Forms color dialog seeded with the clicked rectangle's current color
        /// and, on OK, copies the chosen ARGB values into the rectangle's fill.
        /// </summary>
        private void Color_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Rectangle control = (Rectangle)sender;

                Forms.ColorDialog colorDialog = new Forms.ColorDialog();
                // The WPF brush's text form, such as #FFFF0000, is parsed by the System.Drawing
                // converter to bridge the two color types.
                colorDialog.Color = (System.Drawing.Color)new System.Drawing.ColorConverter().ConvertFromString(control.Fill.ToString());
                if (colorDialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    System.Drawing.Color tcolor = colorDialog.Color;
                    control.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(tcolor.A, tcolor.R, tcolor.G, tcolor.B));
                }
                colorDialog.Dispose();

                // Only the three line swatches have sample lines; any other rectangle falls to the
                // default branch. The redraw happens even when the dialog was cancelled.
                switch (control.Name)
                {
                    case "lineColor":
                        preview();
                        break;
                    case "lineColor2":
                        preview(2);
                        break;
                    case "lineColor3":
                        preview(3);
                        break;
                    default:
                        break;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Redraws the first sample line unless LoadSysConfig is running.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsSysLoad)
            {
                return;
            }
            preview();
        }
        
        /// <summary>
        /// Redraws the second sample line unless LoadSysConfig is running.
        /// </summary>
        private void SelectionChanged2(object sender, SelectionChangedEventArgs e)
        {
            if (IsSysLoad)
            {
                return;
            }
            preview(2);
        }
       
        /// <summary>
        /// Redraws the third sample line unless LoadSysConfig is running.
        /// </summary>
        private void SelectionChanged3(object sender, SelectionChangedEventArgs e)
        {
            if (IsSysLoad)
            {
                return;
            }
            preview(3);
        }

        /// <summary>
        /// Restyles one sample line from its color swatch, thickness combo and dash combo. An index
        /// of 2 or 3 picks that line, and any other value, including the default 0, picks the
        /// first. Errors are swallowed, which can leave a line partly updated.
        /// </summary>
        private void preview(int index = 0)
        {
            try
            {
                if (2 == index)
                {
                    styleLine2.Stroke = this.lineColor2.Fill;
                    int sw = Base.Helper.Safe.ToInt(GetComboxValue(lineThickness2.SelectedValue));
                    // A thickness of zero or less becomes 1 so the sample stays visible.
                    sw = sw <= 0 ? 1 : sw;
                    styleLine2.StrokeThickness = sw;

                    // Returns before the dash step while the dash combo box field is still null,
                    // keeping the color and thickness already applied.
                    if (null == lineDash2)
                    {
                        return;
                    }
                    // GetComboxValue yields the dash array of the Line drawn inside the item; any
                    // other result becomes null through the as cast.
                    styleLine2.StrokeDashArray = GetComboxValue(lineDash2.SelectedValue) as DoubleCollection;
                }
                else if (3 == index)
                {
                    styleLine3.Stroke = this.lineColor3.Fill;
                    int sw = Base.Helper.Safe.ToInt(GetComboxValue(lineThickness3.SelectedValue));
                    sw = sw <= 0 ? 1 : sw;
                    styleLine3.StrokeThickness = sw;

                    if (null == lineDash3)
                    {
                        return;
                    }
                    styleLine3.StrokeDashArray = GetComboxValue(lineDash3.SelectedValue) as DoubleCollection;
                }
                else
                {
                    styleLine.Stroke = this.lineColor.Fill;
                    int sw = Base.Helper.Safe.ToInt(GetComboxValue(lineThickness.SelectedValue));
                    sw = sw <= 0 ? 1 : sw;
                    styleLine.StrokeThickness = sw;

                    if (null == lineDash)
                    {
                        return;
                    }
                    styleLine.StrokeDashArray = GetComboxValue(lineDash.SelectedValue) as DoubleCollection;
                }
            }
            catch (Exception)
            {
            }
        }
    
        /// <summary>
        /// 获取combox选中的值
        /// </summary>
        /// <param name="item">当前选中项</param>
        /// <returns></returns>
        public object GetComboxValue(object item)
        {
            // For an item whose content is exactly a StackPanel, returns the first child's text if
            // it is a TextBlock, its dash array if it is a Line, or otherwise the child itself; an
            // empty panel gives null. Any other content returns the item's Tag. A null item, null
            // content, or an item that is not a ComboBoxItem (the cast throws and is caught) gives
            // null.
            try
            {
                if (null != item)
                {
                    object content = ((ComboBoxItem)item).Content;

                    if (null != (content))
                    {
                        if (content.GetType()==typeof(StackPanel))
                        {
                            StackPanel stackPanel = content as StackPanel;

                            if (null != stackPanel&&stackPanel.Children.Count>0)
                            {
                                UIElement ui = stackPanel.Children[0];

                                if (ui.GetType() == typeof(TextBlock))
                                {
                                    return ((TextBlock)ui).Text;
                                }
                                else if (ui.GetType() == typeof(Line))
                                {
                                    return ((Line)ui).StrokeDashArray;
                                }
                                return stackPanel.Children[0];
                            }
                            
                        }
                        else
                        {
                            return ((ComboBoxItem)item).Tag;
                        }
                       
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        
        private int GetCmbStorkIndex(int val)
        {
            // Maps a stored line thickness to its combo index: 8 gives 5, 10 gives 6, zero or less
            // gives 0, and any other value gives that value minus one, so 1 gives 0 and 3 gives 2.
            int index = 0;
            if (8 == val)
            {
                index = 5;
            }
            else if(10==val)
            {
                index = 6;
            }
            else if (val <= 0)
            {
                index = 0;
            }
            else
            {
                index = val - 1;
            }

            return index;
        }

        private int GetCmbDashIndex(string val)
        {
            // Maps a dash pattern string to a combo index: an empty string and "1 0" give 0, "1
            // 1", "3 1", "3 1 1 1" and "5 2 2 2" give 1 to 4, and anything else gives 0.
            int index = 0;
            switch (val)
            {
                case "":
                    index= 0;
                    break;
                case "1 0":
                    index = 0;
                    break;
                case "1 1":
                    index = 1;
                    break;
                case "3 1":
                    index = 2;
                    break;
                case "3 1 1 1":
                    index = 3;
                    break;
                case "5 2 2 2":
                    index = 4;
                    break;
                default:
                    break;
            }
            return index;
        }
    }
}

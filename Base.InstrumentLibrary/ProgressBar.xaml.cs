/*
 * A WPF user control that shows a percentage scale over a slider, a three-part coloured band whose
 * splits mark a lower and an upper bound, a play toggle and a map-follow checkbox. On load it
 * builds the tick lists, colours the band from SysConfig and collapses the bar. When the band's
 * size changes, BgCenter_SizeChanged turns the left and centre widths into fractions, and LowerNum
 * and UpperNum scale those by MaxValue for the two text boxes. A double-click moves the band's
 * left split to the click point. IsPlay and the BtnPlay handlers share isPlay, and IsSysUpdate
 * keeps programmatic toggles from being read back as user input.
 */
using Base.BLL;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace Base.InstrumentLibrary
{
    /// <summary>
    /// ProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressBar : UserControl
    {
        /// <summary>
        /// True only while the IsPlay setter changes BtnPlay.IsChecked, so BtnPlay_CheckChange can
        /// tell that change from a user click.
        /// </summary>
        private bool IsSysUpdate;
        /// <summary>
        /// UserControl_Loaded fills this and the next two lists; the tick lists hold plain objects
        /// that carry nothing beyond their count.
        /// </summary>
        public static readonly DependencyProperty TickMarksProperty = DependencyProperty.Register("TickMarks", typeof(List<string>), typeof(ProgressBar), new PropertyMetadata());
        public static readonly DependencyProperty LongTicksProperty = DependencyProperty.Register("LongTicks", typeof(List<object>), typeof(ProgressBar), new PropertyMetadata());
        public static readonly DependencyProperty ShortTicksProperty = DependencyProperty.Register("ShortTicks", typeof(List<object>), typeof(ProgressBar), new PropertyMetadata());


        /// <summary>
        /// The change callback is empty, so only the CLR setter below copies a new value into
        /// MySlider. A value set straight through SetValue, as a binding does, stays out of the
        /// slider.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(double), typeof(ProgressBar), new PropertyMetadata(0.0, CurrentValueChangeCallback));

        /// <summary>
        /// The 1000.0 default reaches MySlider and the text boxes only once the CLR setter runs.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(ProgressBar), new PropertyMetadata(1000.0));
            
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(ProgressBar), new PropertyMetadata(0.0));

        /// <summary>
        /// Supplies the three colour strings that Init reads.
        /// </summary>
        private SysConfig cfg = SysConfig.GetInstence();
        public bool IsMapFollow = true;
        /// <summary>
        /// Fractions of the band width, set by BgCenter_SizeChanged. Both start at 1.0, so until
        /// the first size change LowerNum and UpperNum both equal (int)MaxValue: 1000 by default.
        /// </summary>
        private double preLowerNum = 1.0;
        private double preUpperNum = 1.0;
        private bool isPlay = false;

        public ProgressBar()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            List<object> listS = new List<object>();
            // 0 to 100 inclusive gives 101 short ticks, one per percent including both ends.
            for (int i = 0; i <= 100; i++)
            {
                listS.Add(new object());
            }
            ShortTicks = listS;
            List<string> TickNum = new List<string>();
            List<object> listL = new List<object>();
            // 0 to 10 inclusive gives 11 long ticks, labelled "0%" to "100%"; for example, i = 3
            // gives "30%".
            for (int i = 0; i <= 10; i++)
            {
                string str = (10 * i).ToString() + "%";
                TickNum.Add(str);
                listL.Add(new object());
            }
            LongTicks = listL;
            TickMarks = TickNum;
            Init();

            // Sets, not toggles, so every load starts the bar collapsed with only the show button
            // visible.
            this.SetBarVisibility(IsShow: false);
        }

        public void Init()
        {
            // The configured colour's own alpha is dropped; each band part gets alpha 120 (about
            // 47% opaque) with the configured RGB.
            System.Drawing.Color color = (System.Drawing.Color)(new System.Drawing.ColorConverter()).ConvertFromString(cfg.MapLineColor);
            RectBgLeft.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(120, color.R, color.G, color.B));
            System.Drawing.Color color2 = (System.Drawing.Color)(new System.Drawing.ColorConverter()).ConvertFromString(cfg.MapLineColor2);
            RectBgCenter.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(120, color2.R, color2.G, color2.B));
            System.Drawing.Color color3 = (System.Drawing.Color)(new System.Drawing.ColorConverter()).ConvertFromString(cfg.MapLineColor3);
            RectBgRight.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(120, color3.R, color3.G, color3.B));

        }

        public bool IsPlay
        {
            get { return isPlay; }
            set
            {
                isPlay = value;
                // Raised before IsChecked changes so the checked-change handler returns early, and
                // lowered right after, so only user clicks write isPlay from the button.
                this.IsSysUpdate = true;
                if (isPlay)
                    BtnPlay.IsChecked = true;
                else
                    BtnPlay.IsChecked = false;
                this.IsSysUpdate = false;
            }
        }
        public List<string> TickMarks
        {
            get
            {
                return (List<string>)GetValue(TickMarksProperty);
            }
            set
            {
                SetValue(TickMarksProperty, value);
            }
        }
        public List<object> LongTicks
        {
            get
            {
                return (List<object>)GetValue(LongTicksProperty);
            }
            set
            {
                SetValue(LongTicksProperty, value);
            }
        }
        public List<object> ShortTicks
        {
            get
            {
                return (List<object>)GetValue(ShortTicksProperty);
            }
            set
            {
                SetValue(ShortTicksProperty, value);
            }
        }
        /// <summary>
        /// 当前位置
        /// </summary>
        public double CurrentValue
        {
            get
            {
               
                return (double)GetValue(CurrentValueProperty);
            }
            set
            {
                SetValue(CurrentValueProperty, value);
                // Keeps MySlider in step, since the property callback does nothing.
                this.MySlider.Value = value;
            }
        }

        private static void CurrentValueChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void UpdateUICurrentvalue(double currentValue, ProgressBar c)
        {
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
                // LowerNum and UpperNum scale with MaxValue, so both boxes are rewritten. For
                // example, MaxValue 500 with preLowerNum 0.25 shows 125.
                this.MySlider.Maximum = value;
                txtMaxCount.Text = value.ToString();
                this.txtLowNum.Text = this.LowerNum.ToString();
                this.txtUppNum.Text = this.UpperNum.ToString();
            }
        }
        /// <summary>
        /// 最小值
        /// </summary>
        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public float PreLowerNum
        {
            get
            {
                // Narrows the stored double to float.
                return (float)preLowerNum;
            }
        }
        public float PreUpperNum
        {
            get
            {
                return (float)preUpperNum;
            }
        }
        public int LowerNum
        {
            get
            {
                // The cast truncates: MaxValue 1000 × 0.3337 = 333.7 gives 333.
                return (int)(this.MaxValue * preLowerNum);
            }
        }
        public int UpperNum
        {
            get
            {
                return (int)(this.MaxValue * preUpperNum);
            }
        }

        private void BgCenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both fractions divide by the track width less 6, rounded to three places. With
            // ProcColor 300 wide and RectBgLeft 147, lower = 147 / 294 = 0.5.
            this.preLowerNum = Math.Round(this.RectBgLeft.ActualWidth / (this.ProcColor.ActualWidth - 6.0), 3);
            // With centre 144, upper = (147 + 144 + 3) / 294 = 1.0. The clamp on the next line
            // caps upper at 1.0; lower is not clamped.
            double upper = Math.Round((this.RectBgLeft.ActualWidth + this.RectBgCenter.ActualWidth + 3.0) / (this.ProcColor.ActualWidth - 6.0), 3);
            this.preUpperNum = ((upper > 1.0) ? 1.0 : upper);
            this.txtLowNum.Text = this.LowerNum.ToString();
            this.txtUppNum.Text = this.UpperNum.ToString();
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a double-click or more moves the split; single clicks fall through.
            if (e.ClickCount >= 2)
            {
                System.Windows.Point position = e.GetPosition(this.ProcColor);
                // Column widths become star weights in percent of track width, rounded to one
                // place. With width 400, a click at X = 100, the right column 80 wide and
                // splitters 4 + 4: left 25.0, right 20.0, centre (400 − 100 − 80 − 8) / 400 × 100
                // = 53.0. Star weights are relative, so they need not add up to 100.
                double leftWeight = Math.Round(position.X / this.ProcColor.ActualWidth * 100.0, 1);
                double rightWeight = Math.Round(this.GridCol_Right.ActualWidth / this.ProcColor.ActualWidth * 100.0, 1);
                double centerWeight = Math.Round((this.ProcColor.ActualWidth - position.X - this.GridCol_Right.ActualWidth - this.spt01.ActualWidth - this.spt02.ActualWidth) / this.ProcColor.ActualWidth * 100.0, 1);
                // A click at or past the start of the right column would give a negative width.
                // The centre is clamped to zero, and the right column keeps its weight.
                if (centerWeight < 0.0)
                {
                    centerWeight = 0.0;
                }
                this.GridCol_Left.Width = new System.Windows.GridLength(leftWeight, System.Windows.GridUnitType.Star);
                this.GridCol_Center.Width = new System.Windows.GridLength(centerWeight, System.Windows.GridUnitType.Star);
                this.GridCol_Right.Width = new System.Windows.GridLength(rightWeight, System.Windows.GridUnitType.Star);
            }
        }

        private void BtnBarHide_Click(object sender, RoutedEventArgs e)
        {
            // Flips the bar between shown and collapsed, using the grid's current visibility as
            // the state.
            if (GridProgressBar.Visibility == Visibility.Visible)
            {
                this.SetBarVisibility(IsShow: false);
            }
            else
            {
                this.SetBarVisibility(IsShow: true);
            }
        }

        /// <summary>
        /// Exactly one of the show and hide buttons stays visible, the opposite of the bar's state.
        /// The parameter defaults to showing.
        /// </summary>
        private void SetBarVisibility(bool IsShow = true)
        {
            if (IsShow)
            {
                this.GridProgressBar.Visibility = Visibility.Visible;
                this.BtnBarShow.Visibility = Visibility.Collapsed;
                this.BtnBarHide.Visibility = Visibility.Visible;
            }
            else
            {
                this.GridProgressBar.Visibility = Visibility.Collapsed;
                this.BtnBarShow.Visibility = Visibility.Visible;
                this.BtnBarHide.Visibility = Visibility.Collapsed;
            }
        }

        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// A user's toggle sets the play state that the replay loop reads; a change made by the
        /// IsPlay setter is ignored.
        /// </summary>
        private void BtnPlay_CheckChange(object sender, RoutedEventArgs e)
        {
            if (IsSysUpdate)
            {
                return;
            }
            isPlay = BtnPlay.IsChecked == true;
        }

        private void ckIsMapFollow_Click(object sender, RoutedEventArgs e)
        {
            // Copied only on click, so assigning IsMapFollow in code does not move the checkbox.
            IsMapFollow = ckIsMapFollow.IsChecked == true;
        }
    }
}

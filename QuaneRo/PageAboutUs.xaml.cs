/*
 * A page that shows the running assembly's version once at construction and opens clicked
 * hyperlinks via Process.Start; the parent window is only stored and returned through
 * ParentWindow. PlotValText pairs a number with a label text.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace QuaneRo
{
    public class PlotValText
    {
        public double Value;
        public string Text = "";
    }

    //---------------------------------------------------------------
    /// <summary>
    /// 显示程序的信息: 程序版本号
    /// </summary>
    ///------------------------------------------------------------------
    public partial class PageAboutUs : Page, IParentWin
    {
        private MainWindow pWin;

        public MainWindow ParentWindow
        {
            set { pWin = value; }
            get { return pWin; }
        }

        //----------------------------------------------
        public PageAboutUs()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that lblVer already exists.
            GetSysVer();
        }
        //----------------------------------------------
        private void GetSysVer()
        {
            try
            {
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                lblVer.Content = "版本号：V" + ver.Major.ToString() + "." + ver.Minor.ToString() + "." + ver.Build.ToString();
            }
            catch (System.Exception)
            {
            }
        }

        private void lnk_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a Hyperlink with a NavigateUri, or the cast or ToString throws.
            e.Handled = true;
            System.Diagnostics.Process.Start(((System.Windows.Documents.Hyperlink)sender).NavigateUri.ToString());
        }
    }
}

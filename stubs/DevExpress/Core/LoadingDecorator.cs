// Plain stand-in for the DevExpress loading decorator (DevExpress.Xpf.Core): it shows its content;
// the wait indicator is only the flag the view binds.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class LoadingDecorator : ContentControl
    {
        public static readonly DependencyProperty IsSplashScreenShownProperty = DependencyProperty.Register(
            nameof(IsSplashScreenShown), typeof(bool?), typeof(LoadingDecorator));

        /// <summary>
        /// Whether the wait indicator covers the content.
        /// </summary>
        public bool? IsSplashScreenShown
        {
            get => (bool?)this.GetValue(IsSplashScreenShownProperty);
            set => this.SetValue(IsSplashScreenShownProperty, value);
        }
    }
}

// Stand-in for MvvmCross 4 (not served here): value converters, the trace interface and the
// platform-neutral setup sequence, with the members that the app calls.
using System;
using System.Globalization;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform.Converters
{
    public abstract class MvxValueConverter<TFrom, TTo>
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom)value, targetType, parameter, culture);
        }

        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace MvvmCross.Platform.Platform
{
    public interface IMvxTrace
    {
        void Trace(string tag, string message);
    }
}

namespace MvvmCross.Core.Platform
{
    /// <summary>
    /// A new container, the trace, the loader, the app and its Initialize, then the last chance
    /// for plugins; the platform setup derives from it.
    /// </summary>
    public abstract class MvxSetup
    {
        public virtual void Initialize()
        {
            MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton(CreateDebugTrace());
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            InitializePlatformServices();
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();
            InitializeLastChance();
        }

        protected virtual void InitializePlatformServices()
        {
        }

        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxTrace CreateDebugTrace();

        protected virtual void InitializeLastChance()
        {
        }
    }
}

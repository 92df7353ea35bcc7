// Stand-in for MvvmCross 4 (not served here): view models, commands, the application and its
// start, navigation requests and view model loading, with the members that the app calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression ?? (property.Body as UnaryExpression)?.Operand as MemberExpression;
            RaisePropertyChanged(member?.Member.Name);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // Raises the event at once on the calling thread, whereas MvvmCross by default
            // marshals it to the user interface thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
    }

    public class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        /// <summary>
        /// Hands a request to the presenter; the parameters travel as strings by property name, as
        /// MvvmCross serialises them.
        /// </summary>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), MvxViewModelRequest.ToSimplePropertyDictionary(parameterValuesObject));
            Mvx.Resolve<IMvxViewPresenter>().Show(request);
            return true;
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            Mvx.Resolve<IMvxViewPresenter>().Close(viewModel);
            return true;
        }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; }

        public IDictionary<string, string> ParameterValues { get; }

        public static IDictionary<string, string> ToSimplePropertyDictionary(object input)
        {
            var values = new Dictionary<string, string>();
            if (input == null)
                return values;
            foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !IsSimple(property.PropertyType))
                    continue;
                var value = property.GetValue(input);
                values[property.Name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return values;
        }

        internal static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(decimal) || type == typeof(DateTime);
        }

        internal static object Parse(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null)
                return target == typeof(string) || target != type ? null : Activator.CreateInstance(target);
            if (target == typeof(string))
                return text;
            if (target == typeof(Guid))
                return Guid.Parse(text);
            if (target.IsEnum)
                return Enum.Parse(target, text);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);
    }

    /// <summary>
    /// The registered instance where the container has one, else one built by constructor
    /// injection; then Init with the request's parameters by name, then Start.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var type = request.ViewModelType;
            // A registered type gives back whatever its registration returns, a singleton
            // included, whereas the MvvmCross locator builds a new view model with IoCConstruct
            // each time.
            var viewModel = (IMvxViewModel)(Mvx.CanResolve(type) ? Mvx.Resolve(type) : Mvx.IocConstruct(type));
            foreach (var init in type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Init"))
                init.Invoke(viewModel, init.GetParameters().Select(p => readArgument(p, request.ParameterValues, init.GetParameters().Length)).ToArray());
            viewModel.Start();
            return viewModel;
        }

        private static object readArgument(ParameterInfo parameter, IDictionary<string, string> values, int parameterCount)
        {
            string text;
            if (MvxViewModelRequest.IsSimple(parameter.ParameterType))
                return MvxViewModelRequest.Parse(values.TryGetValue(parameter.Name, out text) ? text : null, parameter.ParameterType);
            if (parameterCount != 1)
                return null;
            // A single class-typed parameter is filled property by property from the values.
            var instance = Mvx.IocConstruct(parameter.ParameterType);
            foreach (var property in parameter.ParameterType.GetProperties().Where(p => p.CanWrite && values.ContainsKey(p.Name)))
                property.SetValue(instance, MvxViewModelRequest.Parse(values[property.Name], property.PropertyType));
            return instance;
        }
    }

    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Nothing in this stub raises the event, and it has no RaiseCanExecuteChanged as the
        /// MvvmCross command has, so bound controls are not told when CanExecute changes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter is T ? (T)parameter : default(T));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter is T ? (T)parameter : default(T));
        }

        public void Execute()
        {
            Execute(null);
        }
    }

    public class MvxCommand : MvxCommand<object>
    {
        public MvxCommand(Action execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxViewModel, IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            // The hint is turned into navigation parameters here, whereas MvvmCross's own
            // MvxAppStart ignores it and shows the view model with none.
            ShowViewModel<TViewModel>(hint);
        }
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>The concrete types of the app's assembly that have a public constructor.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors().Any());
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    /// <summary>Shows the view of a request and closes the view of a view model; the platform plugs it in.</summary>
    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);

        void Close(IMvxViewModel viewModel);
    }
}

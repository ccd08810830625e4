// Stand-in for Xamarin.Forms (not the real package): Device, DependencyService, MessagingCenter,
// Command, resources and styles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Init takes no arguments and only sets the flag in this stub; the platform Forms.Init in
        /// Xamarin.Forms takes the platform's context and sets up its services.
        /// </summary>
        public static void Init() { IsInitialized = true; }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";

        /// <summary>
        /// RuntimePlatform is fixed to Android here, and OS below to TargetPlatform.Android,
        /// whatever machine runs the code; in Xamarin.Forms both report the platform actually
        /// running, so every OnPlatform value in this stub resolves to its Android branch.
        /// </summary>
        public static string RuntimePlatform { get { return Android; } }
        public static TargetPlatform OS { get { return TargetPlatform.Android; } }

        /// <summary>
        /// The sizes are fixed numbers and targetElementType is ignored in this stub; Xamarin.Forms
        /// asks the running platform, so there the value varies by platform and element type.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) { return GetNamedSize(size, targetElement?.GetType()); }

        // There is no UI loop here: the action runs at once on the calling thread.
        public static void BeginInvokeOnMainThread(Action action) { action(); }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public static class DependencyService
    {
        private static readonly Dictionary<Type, Type> ms_dicTypes = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> ms_dicInstances = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (ms_dicTypes)
            {
                ms_dicTypes[typeof(T)] = typeof(TImpl);
                ms_dicInstances.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Only types passed to Register are found here; Xamarin.Forms also finds implementations
        /// marked with the Dependency assembly attribute, which this stub never scans, so such a
        /// type gives null here.
        /// </summary>
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (ms_dicTypes)
            {
                Type tImpl;
                if (!ms_dicTypes.TryGetValue(typeof(T), out tImpl))
                    return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                    return (T)Activator.CreateInstance(tImpl);
                object objInstance;
                if (!ms_dicInstances.TryGetValue(typeof(T), out objInstance))
                    ms_dicInstances[typeof(T)] = objInstance = Activator.CreateInstance(tImpl);
                return (T)objInstance;
            }
        }
    }

    public static class MessagingCenter
    {
        private sealed class Subscription
        {
            /// <summary>
            /// The subscriber is held by a strong reference in this stub, so one that never
            /// unsubscribes stays alive; Xamarin.Forms holds subscribers weakly.
            /// </summary>
            public object Subscriber;
            public string Message;
            public Type SenderType;
            public Type ArgsType;
            public Action<object, object> Callback;
            public object Source;
        }

        private static readonly List<Subscription> ms_lstSubscriptions = new List<Subscription>();

        private static void Add(object subscriber, string message, Type tSender, Type tArgs, Action<object, object> callback, object source)
        {
            lock (ms_lstSubscriptions)
                ms_lstSubscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, SenderType = tSender, ArgsType = tArgs, Callback = callback, Source = source });
        }

        private static void Deliver(string message, Type tSender, Type tArgs, object sender, object args)
        {
            List<Subscription> lstTargets;
            lock (ms_lstSubscriptions)
                lstTargets = ms_lstSubscriptions.Where(s => s.Message == message && s.SenderType == tSender && s.ArgsType == tArgs && (s.Source == null || s.Source == sender)).ToList();
            foreach (Subscription sTarget in lstTargets)
                sTarget.Callback(sender, args);
        }

        private static void Remove(object subscriber, string message, Type tSender, Type tArgs)
        {
            lock (ms_lstSubscriptions)
                ms_lstSubscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.SenderType == tSender && s.ArgsType == tArgs);
        }

        /// <summary>
        /// Neither subscriber nor callback is checked for null here; Xamarin.Forms throws
        /// ArgumentNullException for both.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), null, (s, a) => callback((TSender)s), source);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, typeof(TSender), typeof(TArgs), (s, a) => callback((TSender)s, (TArgs)a), source);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Deliver(message, typeof(TSender), null, sender, null);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Deliver(message, typeof(TSender), typeof(TArgs), sender, args);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), null);
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, message, typeof(TSender), typeof(TArgs));
        }
    }

    public class Command : ICommand
    {
        private readonly Action<object> m_actExecute;
        private readonly Func<object, bool> m_fnCanExecute;

        public Command(Action<object> execute) { m_actExecute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        /// <summary>
        /// A null canExecute is accepted here and fails only when CanExecute runs; Xamarin.Forms
        /// throws ArgumentNullException in the constructor.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { m_fnCanExecute = canExecute; }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) { return m_fnCanExecute == null || m_fnCanExecute(parameter); }
        public void Execute(object parameter) { m_actExecute(parameter); }
        public void ChangeCanExecute() { CanExecuteChanged?.Invoke(this, EventArgs.Empty); }
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// A parameter that is not a T throws InvalidCastException in this stub; Xamarin.Forms
        /// skips execute for such a parameter and makes CanExecute return false, and it also
        /// rejects a null execute in the constructor.
        /// </summary>
        public Command(Action<T> execute) : base(o => execute((T)o)) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T)o), o => canExecute((T)o)) { }
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> m_dicValues = new Dictionary<string, object>();


        public object this[string index]
        {
            get
            {
                object objValue;
                if (TryGetValue(index, out objValue))
                    return objValue;
                throw new KeyNotFoundException("The resource '" + index + "' is not present in the dictionary.");
            }
            set { m_dicValues[index] = value; }
        }

        public int Count { get { return m_dicValues.Count; } }
        public ICollection<string> Keys { get { return m_dicValues.Keys; } }

        /// <summary>
        /// Add(string, object) throws ArgumentException on a duplicate key, as Xamarin.Forms does,
        /// but the Style overload below writes through the indexer, so a second implicit style for
        /// one type silently replaces the first here, where Xamarin.Forms throws.
        /// </summary>
        public void Add(string key, object value) { m_dicValues.Add(key, value); }

        // A style without a key is the implicit style of its target type.
        public void Add(Style style) { m_dicValues[style.TargetType.FullName] = style; }

        public bool ContainsKey(string key) { object objValue; return TryGetValue(key, out objValue); }

        public bool Remove(string key) { return m_dicValues.Remove(key); }

        public bool TryGetValue(string key, out object value)
        {
            return m_dicValues.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return m_dicValues.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; private set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        // The setters give their values to the properties that hold no value of their own.
        internal void ApplyTo(BindableObject boTarget)
        {
            foreach (Setter sSetter in Setters)
                if (!boTarget.IsSet(sSetter.Property))
                    boTarget.SetValue(sSetter.Property, ValueConverter.ConvertTo(sSetter.Value is IPlatformValue pvValue ? pvValue.Value : sSetter.Value, sSetter.Property.ReturnType));
        }
    }

    internal interface IPlatformValue
    {
        object Value { get; }
    }

    [ContentProperty("Platforms")]
    public class On
    {
        public IList<string> Platform { get; set; } = new List<string>();
        public object Value { get; set; }
    }

    // A value chosen by Device.RuntimePlatform.
    [ContentProperty("Platforms")]
    public class OnPlatform<T> : IPlatformValue
    {
        private T m_tAndroid, m_tiOS, m_tWinPhone;
        private bool m_blnAndroid, m_bliOS, m_blnWinPhone;

        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }
        public T Android { get { return m_tAndroid; } set { m_tAndroid = value; m_blnAndroid = true; } }
        public T iOS { get { return m_tiOS; } set { m_tiOS = value; m_bliOS = true; } }
        public T WinPhone { get { return m_tWinPhone; } set { m_tWinPhone = value; m_blnWinPhone = true; } }

        object IPlatformValue.Value { get { return (T)this; } }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (On onValue in onPlatform.Platforms)
                if (onValue.Platform.Contains(Device.RuntimePlatform))
                    return (T)ValueConverter.ConvertTo(onValue.Value, typeof(T));
            if (Device.RuntimePlatform == Device.Android && onPlatform.m_blnAndroid)
                return onPlatform.Android;
            if (Device.RuntimePlatform == Device.iOS && onPlatform.m_bliOS)
                return onPlatform.iOS;
            if (Device.RuntimePlatform == Device.UWP && onPlatform.m_blnWinPhone)
                return onPlatform.WinPhone;
            return onPlatform.Default;
        }
    }
}

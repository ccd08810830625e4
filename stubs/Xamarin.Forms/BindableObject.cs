// Stand-in for Xamarin.Forms (not the real package): bindable properties, bindable objects and bindings,
// the non-visual core the app's pages and page models rest on.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal BindingPropertyChangingDelegate PropertyChanging;
        internal ValidateValueDelegate ValidateValue;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        /// <summary>
        /// Nothing here checks for a null propertyName, returnType or declaringType, and a null
        /// returnType fails with NullReferenceException on IsValueType; Xamarin.Forms throws
        /// ArgumentNullException for each of the three.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                ValidateValue = validateValue, PropertyChanged = propertyChanged, PropertyChanging = propertyChanging,
                CoerceValue = coerceValue, DefaultValueCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.OnBindingContextChanged());

        private readonly Dictionary<BindableProperty, object> m_dicValues = new Dictionary<BindableProperty, object>();
        private readonly Dictionary<BindableProperty, BindingBase> m_dicBindings = new Dictionary<BindableProperty, BindingBase>();
        private bool m_blnContextInherited = true;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set { m_blnContextInherited = false; SetValue(BindingContextProperty, value); }
        }

        public object GetValue(BindableProperty property)
        {
            object objValue;
            if (m_dicValues.TryGetValue(property, out objValue))
                return objValue;
            if (property.DefaultValueCreator != null)
            {
                objValue = property.DefaultValueCreator(this);
                m_dicValues[property] = objValue;
                return objValue;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            BindingBase bbBinding;
            if (m_dicBindings.TryGetValue(property, out bbBinding) && (bbBinding.Mode == BindingMode.OneWay || bbBinding.Mode == BindingMode.OneTime || (bbBinding.Mode == BindingMode.Default && property.DefaultBindingMode == BindingMode.OneWay)))
                RemoveBinding(property);
            SetValueCore(property, value, null);
        }

        internal void SetValueCore(BindableProperty property, object value, BindingBase bbFrom)
        {
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException("Value was an invalid value for " + property.PropertyName, nameof(value));
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);
            object objOld = GetValue(property);
            if (Equals(objOld, value))
            {
                m_dicValues[property] = value;
                return;
            }
            property.PropertyChanging?.Invoke(this, objOld, value);
            OnPropertyChanging(property.PropertyName);
            m_dicValues[property] = value;
            property.PropertyChanged?.Invoke(this, objOld, value);
            OnPropertyChanged(property.PropertyName);
            BindingBase bbBinding;
            if (m_dicBindings.TryGetValue(property, out bbBinding) && bbBinding != bbFrom)
                bbBinding.TargetChanged();
        }

        /// <summary>
        /// When the value changes, ClearValue here raises only the property's PropertyChanged
        /// delegate and the PropertyChanged event; Xamarin.Forms first raises PropertyChanging as
        /// well, both the property's delegate and the event.
        /// </summary>
        public void ClearValue(BindableProperty property)
        {
            object objOld = GetValue(property);
            m_dicValues.Remove(property);
            if (!Equals(objOld, GetValue(property)))
            {
                property.PropertyChanged?.Invoke(this, objOld, GetValue(property));
                OnPropertyChanged(property.PropertyName);
            }
        }

        public bool IsSet(BindableProperty targetProperty)
        {
            return m_dicValues.ContainsKey(targetProperty);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == BindingContextProperty)
                m_blnContextInherited = false;
            RemoveBinding(targetProperty);
            m_dicBindings[targetProperty] = binding;
            binding.Apply(this, targetProperty);
        }

        public void RemoveBinding(BindableProperty property)
        {
            BindingBase bbBinding;
            if (m_dicBindings.TryGetValue(property, out bbBinding))
            {
                bbBinding.Unapply();
                m_dicBindings.Remove(property);
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (!bindable.m_blnContextInherited)
                return;
            bindable.SetValueCore(BindingContextProperty, value, null);
        }

        protected virtual void OnBindingContextChanged()
        {
            foreach (var kvp in new List<KeyValuePair<BindableProperty, BindingBase>>(m_dicBindings))
                if (kvp.Key != BindingContextProperty)
                    kvp.Value.Apply(this, kvp.Key);
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
        internal abstract void Apply(BindableObject boTarget, BindableProperty bpProperty);
        internal abstract void Unapply();
        internal abstract void TargetChanged();
    }

    // A binding to a path on the source (or the target's BindingContext), kept up to date both ways.
    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        // Bindings are updated one at a time, as on the one UI thread of a device, whichever thread raises the change.
        private static readonly object ms_objUpdating = new object();
        private BindableObject m_boTarget;
        private BindableProperty m_bpProperty;
        private readonly List<INotifyPropertyChanged> m_lstWatched = new List<INotifyPropertyChanged>();
        private object m_objLeaf;
        private PropertyInfo m_piLeaf;
        private bool m_blnUpdating;

        public Binding() { Path = SelfPath; }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        private BindingMode EffectiveMode
        {
            get { return Mode == BindingMode.Default ? m_bpProperty.DefaultBindingMode : Mode; }
        }

        internal override void Apply(BindableObject boTarget, BindableProperty bpProperty)
        {
            lock (ms_objUpdating)
                ApplyCore(boTarget, bpProperty);
        }

        private void ApplyCore(BindableObject boTarget, BindableProperty bpProperty)
        {
            Unapply();
            m_boTarget = boTarget;
            m_bpProperty = bpProperty;
            Resolve();
            if (EffectiveMode == BindingMode.OneWayToSource)
                TargetChanged();
            else
                SourceChanged();
        }

        internal override void Unapply()
        {
            lock (ms_objUpdating)
            {
                foreach (INotifyPropertyChanged npcSource in m_lstWatched)
                    npcSource.PropertyChanged -= OnSourcePropertyChanged;
                m_lstWatched.Clear();
                m_objLeaf = null;
                m_piLeaf = null;
            }
        }

        // Walks the path from the source, watching every object on the way, down to the leaf property.
        private void Resolve()
        {
            Unapply();
            object objCurrent = Source ?? m_boTarget.BindingContext;
            if (string.IsNullOrEmpty(Path) || Path == SelfPath)
            {
                m_objLeaf = objCurrent;
                return;
            }
            // The path is split on dots only, so a part such as Items[0] is looked up as a
            // property with that whole name and is not found; the target then gets FallbackValue
            // or the property's default, whereas Xamarin.Forms resolves indexers in a path.
            string[] arrParts = Path.Split('.');
            for (int i = 0; i < arrParts.Length && objCurrent != null; i++)
            {
                if (objCurrent is INotifyPropertyChanged npcCurrent && (m_boTarget != objCurrent))
                {
                    npcCurrent.PropertyChanged += OnSourcePropertyChanged;
                    m_lstWatched.Add(npcCurrent);
                }
                PropertyInfo piPart = objCurrent.GetType().GetProperty(arrParts[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
                if (piPart == null)
                {
                    objCurrent = null;
                    break;
                }
                if (i == arrParts.Length - 1)
                {
                    m_objLeaf = objCurrent;
                    m_piLeaf = piPart;
                }
                else
                    objCurrent = piPart.GetValue(objCurrent);
            }
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lock (ms_objUpdating)
            {
                if (m_blnUpdating || m_boTarget == null)
                    return;
                Resolve();
                if (EffectiveMode != BindingMode.OneWayToSource && EffectiveMode != BindingMode.OneTime)
                    SourceChanged();
            }
        }

        private void SourceChanged()
        {
            if (m_boTarget == null)
                return;
            object objValue;
            if (m_piLeaf != null)
                objValue = m_piLeaf.GetValue(m_objLeaf);
            else if (string.IsNullOrEmpty(Path) || Path == SelfPath)
                objValue = m_objLeaf;
            else
                objValue = FallbackValue ?? m_bpProperty.DefaultValue;
            if (Converter != null)
                objValue = Converter.Convert(objValue, m_bpProperty.ReturnType, ConverterParameter, CultureInfo.CurrentUICulture);
            if (objValue == null && TargetNullValue != null)
                objValue = TargetNullValue;
            if (StringFormat != null && objValue != null)
                objValue = string.Format(StringFormat, objValue);
            m_blnUpdating = true;
            try
            {
                m_boTarget.SetValueCore(m_bpProperty, ValueConverter.ConvertTo(objValue, m_bpProperty.ReturnType), this);
            }
            finally
            {
                m_blnUpdating = false;
            }
        }

        internal override void TargetChanged()
        {
            lock (ms_objUpdating)
                TargetChangedCore();
        }

        private void TargetChangedCore()
        {
            if (m_blnUpdating || m_piLeaf == null || !m_piLeaf.CanWrite || m_objLeaf == null)
                return;
            if (EffectiveMode != BindingMode.TwoWay && EffectiveMode != BindingMode.OneWayToSource)
                return;
            object objValue = m_boTarget.GetValue(m_bpProperty);
            if (Converter != null)
                objValue = Converter.ConvertBack(objValue, m_piLeaf.PropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
            object objConverted;
            if (!ValueConverter.TryConvertTo(objValue, m_piLeaf.PropertyType, out objConverted))
                return;
            m_blnUpdating = true;
            try
            {
                m_piLeaf.SetValue(m_objLeaf, objConverted);
            }
            finally
            {
                m_blnUpdating = false;
            }
        }
    }

    // Converts a value to the type a property needs, the way bindings do (strings parsed, numbers widened).
    internal static class ValueConverter
    {
        public static object ConvertTo(object objValue, Type tType)
        {
            object objConverted;
            return TryConvertTo(objValue, tType, out objConverted) ? objConverted : objValue;
        }

        public static bool TryConvertTo(object objValue, Type tType, out object objConverted)
        {
            objConverted = objValue;
            if (objValue == null)
            {
                objConverted = tType.IsValueType && Nullable.GetUnderlyingType(tType) == null ? Activator.CreateInstance(tType) : null;
                return true;
            }
            Type tTarget = Nullable.GetUnderlyingType(tType) ?? tType;
            if (tTarget.IsInstanceOfType(objValue))
                return true;
            try
            {
                if (tTarget == typeof(string))
                    objConverted = objValue is IFormattable fmt ? fmt.ToString(null, CultureInfo.CurrentCulture) : objValue.ToString();
                else if (tTarget.IsEnum && objValue is string strEnum)
                    objConverted = Enum.Parse(tTarget, strEnum);
                else if (objValue is string strValue && string.IsNullOrEmpty(strValue) && tTarget.IsValueType)
                    return false;
                else if (objValue is IConvertible)
                    objConverted = System.Convert.ChangeType(objValue, tTarget, CultureInfo.CurrentCulture);
                else
                    return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

// Stand-in for Xamarin.Forms.Xaml (not the real package): LoadFromXaml builds an object tree from the
// .xaml file embedded with the calling type: elements, attribute values with their type converters,
// markup extensions ({Binding}, {StaticResource}, {x:Static}, custom ones), attached properties,
// property elements, content properties, resources and styles, x:Name and event handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            new XamlLoader(view).Load(XamlLoader.FindXaml(callingType));
            return view;
        }
    }

    internal sealed class XamlLoader
    {
        private const string FormsUri = "http://xamarin.com/schemas/2014/forms";
        private const string XamlUri = "http://schemas.microsoft.com/winfx/2009/xaml";
        private static readonly Dictionary<string, string> ms_dicXamlByClass = new Dictionary<string, string>();
        private static readonly HashSet<Assembly> ms_hsScanned = new HashSet<Assembly>();

        private readonly object m_objRoot;
        private readonly List<ResourceDictionary> m_lstResources = new List<ResourceDictionary>();
        private readonly List<Assembly> m_lstAssemblies;

        public XamlLoader(object objRoot)
        {
            m_objRoot = objRoot;
            Assembly asmRoot = objRoot.GetType().Assembly;
            m_lstAssemblies = new List<Assembly> { asmRoot, typeof(XamlLoader).Assembly };
            foreach (AssemblyName anReference in asmRoot.GetReferencedAssemblies())
            {
                try { m_lstAssemblies.Add(Assembly.Load(anReference)); }
                catch (Exception) { }
            }
            m_lstAssemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Except(m_lstAssemblies));
        }

        // The .xaml embedded in the type's assembly whose x:Class names the type.
        public static string FindXaml(Type tCalling)
        {
            lock (ms_dicXamlByClass)
            {
                Assembly asmCalling = tCalling.Assembly;
                // Every .xaml resource of an assembly is parsed once and indexed by its x:Class;
                // Xamarin.Forms finds the resource through XamlResourceId assembly attributes
                // instead, and here two resources with the same x:Class leave whichever was read
                // last.
                if (ms_hsScanned.Add(asmCalling))
                {
                    foreach (string strResource in asmCalling.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (StreamReader srReader = new StreamReader(asmCalling.GetManifestResourceStream(strResource)))
                        {
                            string strXaml = srReader.ReadToEnd();
                            string strClass = (string)XDocument.Parse(strXaml).Root.Attribute(XName.Get("Class", XamlUri));
                            if (strClass != null)
                                ms_dicXamlByClass[strClass] = strXaml;
                        }
                    }
                }
                string strFound;
                if (!ms_dicXamlByClass.TryGetValue(tCalling.FullName, out strFound))
                    throw new XamlParseException("No embedded XAML found for " + tCalling.FullName);
                return strFound;
            }
        }

        public void Load(string strXaml)
        {
            XElement xeRoot = XDocument.Parse(strXaml).Root;
            Populate(m_objRoot, xeRoot, ResolveType(xeRoot.Name, xeRoot));
        }

        private Type ResolveType(XName xnName, XElement xeContext)
        {
            string strNamespace = xnName.NamespaceName;
            string strName = xnName.LocalName;
            // Only these nine x: type names are mapped in this stub; Xamarin.Forms also supports
            // others such as x:Char, x:Decimal and x:Array, which throw XamlParseException here.
            if (strNamespace == XamlUri)
            {
                switch (strName)
                {
                    case "Double": return typeof(double);
                    case "Int32": return typeof(int);
                    case "Int64": return typeof(long);
                    case "Single": return typeof(float);
                    case "Boolean": return typeof(bool);
                    case "String": return typeof(string);
                    case "Object": return typeof(object);
                    case "DateTime": return typeof(DateTime);
                    case "TimeSpan": return typeof(TimeSpan);
                }
            }
            // The Forms xmlns maps only to the Xamarin.Forms namespace (then Xamarin.Forms.Xaml),
            // and a clr-namespace keeps only its namespace part, dropping assembly= and searching
            // the loader's assembly list in order; Xamarin.Forms also follows XmlnsDefinition
            // attributes, so types exposed only through them are not found here.
            string strClrNamespace = strNamespace == FormsUri ? "Xamarin.Forms" : strNamespace.Replace("clr-namespace:", "").Split(';')[0];
            Type tFound = FindType(strClrNamespace + "." + strName) ?? FindType(strClrNamespace + "." + strName + "Extension") ?? FindType(strClrNamespace + "." + strName + "`1");
            if (tFound == null && strNamespace == FormsUri)
                tFound = FindType("Xamarin.Forms.Xaml." + strName);
            // The XamlParseException thrown by this loader carries no line or position;
            // Xamarin.Forms attaches the XML line info to its parse errors.
            if (tFound == null)
                throw new XamlParseException("Type " + strName + " not found in xmlns " + strNamespace);
            return tFound;
        }

        private Type ResolveTypeName(string strTypeName, XElement xeContext)
        {
            int intColon = strTypeName.IndexOf(':');
            XNamespace xnsNamespace = intColon < 0 ? xeContext.GetDefaultNamespace() : xeContext.GetNamespaceOfPrefix(strTypeName.Substring(0, intColon));
            return ResolveType(xnsNamespace + strTypeName.Substring(intColon + 1), xeContext);
        }

        private Type FindType(string strFullName)
        {
            foreach (Assembly asmAssembly in m_lstAssemblies)
            {
                Type tType = asmAssembly.GetType(strFullName);
                if (tType != null)
                    return tType;
            }
            return null;
        }

        private object Create(XElement xeElement)
        {
            Type tType = ResolveType(xeElement.Name, xeElement);
            XAttribute xaTypeArgs = xeElement.Attribute(XName.Get("TypeArguments", XamlUri));
            if (xaTypeArgs != null)
            {
                tType = tType.MakeGenericType(xaTypeArgs.Value.Split(',').Select(s => ResolveTypeName(s.Trim(), xeElement)).ToArray());
            }
            if (!xeElement.HasElements && !string.IsNullOrWhiteSpace(xeElement.Value) && tType.GetConstructor(Type.EmptyTypes) == null || tType.IsPrimitive || tType == typeof(string))
                return ConvertValue(xeElement.Value.Trim(), tType, null, xeElement);
            object objCreated = tType == typeof(Style)
                ? new Style(ResolveTypeName((string)xeElement.Attribute("TargetType"), xeElement))
                : Activator.CreateInstance(tType);
            Populate(objCreated, xeElement, tType);
            if (objCreated is IMarkupExtension meExtension)
                return meExtension.ProvideValue(null);
            return objCreated;
        }

        private void Populate(object objTarget, XElement xeElement, Type tElementType)
        {
            if (objTarget is ResourceDictionary rdDictionary)
                m_lstResources.Add(rdDictionary);
            foreach (XAttribute xaAttribute in xeElement.Attributes())
            {
                if (xaAttribute.IsNamespaceDeclaration)
                    continue;
                // Every x: attribute but x:Name is skipped here, so x:Arguments and
                // x:FactoryMethod have no effect and the parameterless constructor is always used;
                // Xamarin.Forms supports both.
                if (xaAttribute.Name.NamespaceName == XamlUri)
                {
                    if (xaAttribute.Name.LocalName == "Name" && m_objRoot is Element elRoot)
                        elRoot.m_dicNames[xaAttribute.Value] = objTarget;
                    continue;
                }
                if (objTarget is Style && xaAttribute.Name.LocalName == "TargetType")
                    continue;
                if (objTarget is Setter sSetter)
                {
                    PopulateSetter(sSetter, xeElement);
                    continue;
                }
                object objValue = xaAttribute.Value;
                if (xaAttribute.Value.StartsWith("{") && !xaAttribute.Value.StartsWith("{}"))
                    objValue = ProvideMarkup(xaAttribute.Value, xeElement);
                else if (xaAttribute.Value.StartsWith("{}"))
                    objValue = xaAttribute.Value.Substring(2);
                SetMember(objTarget, xaAttribute.Name.LocalName, objValue, xeElement);
            }
            foreach (XElement xeChild in xeElement.Elements())
            {
                int intDot = xeChild.Name.LocalName.IndexOf('.');
                if (intDot > 0)
                    SetPropertyElement(objTarget, xeChild.Name.LocalName.Substring(intDot + 1), xeChild);
                else
                    AddContent(objTarget, xeChild, Create(xeChild));
            }
            if (objTarget is ResourceDictionary)
                m_lstResources.RemoveAt(m_lstResources.Count - 1);
        }

        private void PopulateSetter(Setter sSetter, XElement xeSetter)
        {
            if (sSetter.Property != null)
                return;
            Type tTarget = ResolveTypeName((string)xeSetter.Parent.Attribute("TargetType"), xeSetter);
            string strProperty = (string)xeSetter.Attribute("Property");
            sSetter.Property = FindBindableProperty(tTarget, strProperty);
            if (sSetter.Property == null)
                throw new XamlParseException("No property " + strProperty + " on " + tTarget.Name);
            string strValue = (string)xeSetter.Attribute("Value");
            if (strValue != null)
                sSetter.Value = strValue.StartsWith("{") ? ProvideMarkup(strValue, xeSetter) : ConvertValue(strValue, sSetter.Property.ReturnType, tTarget.GetProperty(strProperty), xeSetter);
        }

        private static BindableProperty FindBindableProperty(Type tType, string strName)
        {
            FieldInfo fiProperty = tType.GetField(strName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return fiProperty?.GetValue(null) as BindableProperty;
        }

        private static PropertyInfo FindProperty(Type tType, string strName)
        {
            for (Type tScan = tType; tScan != null; tScan = tScan.BaseType)
            {
                PropertyInfo piFound = tScan.GetProperty(strName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (piFound != null)
                    return piFound;
            }
            return null;
        }

        private void SetMember(object objTarget, string strName, object objValue, XElement xeElement)
        {
            int intDot = strName.IndexOf('.');
            if (intDot > 0)
            {
                Type tOwner = ResolveTypeName(strName.Substring(0, intDot), xeElement);
                strName = strName.Substring(intDot + 1);
                if (!tOwner.IsInstanceOfType(objTarget))
                {
                    BindableProperty bpAttached = FindBindableProperty(tOwner, strName);
                    if (bpAttached == null)
                        throw new XamlParseException("No attached property " + strName + " on " + tOwner.Name);
                    SetBindable((BindableObject)objTarget, bpAttached, objValue, null, xeElement);
                    return;
                }
            }
            Type tTarget = objTarget.GetType();
            EventInfo eiEvent = tTarget.GetEvent(strName);
            if (eiEvent != null && objValue is string strHandler)
            {
                MethodInfo miHandler = m_objRoot.GetType().GetMethod(strHandler, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (miHandler == null)
                    throw new XamlParseException("No method " + strHandler + " on " + m_objRoot.GetType().Name);
                eiEvent.AddEventHandler(objTarget, Delegate.CreateDelegate(eiEvent.EventHandlerType, m_objRoot, miHandler));
                return;
            }
            PropertyInfo piProperty = FindProperty(tTarget, strName);
            BindableProperty bpProperty = FindBindableProperty(tTarget, strName);
            if (bpProperty != null && objTarget is BindableObject boTarget)
                SetBindable(boTarget, bpProperty, objValue, piProperty, xeElement);
            else if (piProperty != null && piProperty.CanWrite)
                piProperty.SetValue(objTarget, ConvertValue(objValue, piProperty.PropertyType, piProperty, xeElement));
            else
                throw new XamlParseException("No property " + strName + " on " + tTarget.Name);
        }

        private void SetBindable(BindableObject boTarget, BindableProperty bpProperty, object objValue, PropertyInfo piProperty, XElement xeElement)
        {
            if (objValue is BindingBase bbBinding)
                boTarget.SetBinding(bpProperty, bbBinding);
            else
                boTarget.SetValue(bpProperty, ConvertValue(objValue, bpProperty.ReturnType, piProperty, xeElement));
        }

        // <Type.Property>: one value that fits is set; otherwise the children are added to the collection it holds.
        private void SetPropertyElement(object objTarget, string strName, XElement xePropertyElement)
        {
            List<object> lstValues = new List<object>();
            PropertyInfo piProperty = FindProperty(objTarget.GetType(), strName);
            foreach (XElement xeChild in xePropertyElement.Elements())
                lstValues.Add(Create(xeChild));
            if (lstValues.Count == 0)
                return;
            if (objTarget is Setter sSetter && strName == "Value")
            {
                sSetter.Value = lstValues[0];
                return;
            }
            object objCurrent = piProperty?.GetValue(objTarget);
            if (lstValues.Count == 1 && piProperty != null && (piProperty.PropertyType.IsInstanceOfType(lstValues[0]) || lstValues[0] is IPlatformValue) && !(objCurrent is IList && !(lstValues[0] is IList)))
            {
                SetMember(objTarget, strName, lstValues[0], xePropertyElement);
                return;
            }
            if (objCurrent == null)
                throw new XamlParseException("Cannot set " + strName + " on " + objTarget.GetType().Name);
            foreach (object objValue in lstValues)
                AddToCollection(objCurrent, objValue, null);
        }

        private void AddContent(object objTarget, XElement xeChild, object objChild)
        {
            if (objTarget is ResourceDictionary || objTarget is IList || objTarget.GetType().GetCustomAttribute<ContentPropertyAttribute>(true) == null)
            {
                AddToCollection(objTarget, objChild, (string)xeChild.Attribute(XName.Get("Key", XamlUri)));
                return;
            }
            string strContent = objTarget.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name;
            PropertyInfo piContent = FindProperty(objTarget.GetType(), strContent);
            object objCurrent = piContent.GetValue(objTarget);
            if (objCurrent is IEnumerable && !(objCurrent is string) && !piContent.PropertyType.IsInstanceOfType(objChild))
                AddToCollection(objCurrent, objChild, null);
            else
                SetMember(objTarget, strContent, objChild, xeChild);
        }

        private static void AddToCollection(object objCollection, object objItem, string strKey)
        {
            if (objCollection is ResourceDictionary rdDictionary)
            {
                if (strKey == null && objItem is Style sStyle)
                    rdDictionary.Add(sStyle);
                else
                    rdDictionary.Add(strKey, objItem);
                return;
            }
            if (objCollection is IList lstItems)
            {
                lstItems.Add(objItem);
                return;
            }
            MethodInfo miAdd = objCollection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(objItem));
            if (miAdd == null)
                throw new XamlParseException("Cannot add " + objItem + " to " + objCollection.GetType().Name);
            miAdd.Invoke(objCollection, new[] { objItem });
        }

        private object ConvertValue(object objValue, Type tType, MemberInfo miMember, XElement xeContext)
        {
            if (objValue is IPlatformValue pvValue)
                objValue = pvValue.Value;
            if (objValue == null || tType.IsInstanceOfType(objValue))
                return objValue;
            if (!(objValue is string strValue))
                return ValueConverter.ConvertTo(objValue, tType);
            TypeConverterAttribute tcaMember = miMember?.GetCustomAttribute<TypeConverterAttribute>();
            if (tcaMember != null)
                return ((TypeConverter)Activator.CreateInstance(Type.GetType(tcaMember.ConverterTypeName, true))).ConvertFromInvariantString(strValue);
            if (tType == typeof(Type))
                return ResolveTypeName(strValue, xeContext);
            Type tTarget = Nullable.GetUnderlyingType(tType) ?? tType;
            if (tTarget.IsEnum)
                return Enum.Parse(tTarget, strValue.Replace("|", ","), true);
            MethodInfo miImplicit = tTarget.GetMethod("op_Implicit", new[] { typeof(string) });
            TypeConverter tcConverter = TypeDescriptor.GetConverter(tTarget);
            if (tcConverter.CanConvertFrom(typeof(string)))
                return tcConverter.ConvertFromInvariantString(strValue);
            if (miImplicit != null)
                return miImplicit.Invoke(null, new object[] { strValue });
            FieldInfo fiNamed = tTarget.GetField(strValue, BindingFlags.Public | BindingFlags.Static);
            if (fiNamed != null)
                return fiNamed.GetValue(null);
            PropertyInfo piNamed = tTarget.GetProperty(strValue, BindingFlags.Public | BindingFlags.Static);
            if (piNamed != null)
                return piNamed.GetValue(null);
            return ValueConverter.ConvertTo(strValue, tType);
        }

        // {Name arg, Key=Value, Key='quoted, text', Key={Nested}}
        private object ProvideMarkup(string strMarkup, XElement xeContext)
        {
            string strBody = strMarkup.Trim().Substring(1, strMarkup.Trim().Length - 2).Trim();
            int intSpace = 0;
            while (intSpace < strBody.Length && !char.IsWhiteSpace(strBody[intSpace]) && strBody[intSpace] != ',')
                intSpace++;
            string strName = strBody.Substring(0, intSpace);
            List<string> lstPositional = new List<string>();
            Dictionary<string, object> dicNamed = new Dictionary<string, object>();
            foreach (string strArgument in SplitArguments(strBody.Substring(intSpace)))
            {
                int intEquals = IndexOfTopLevel(strArgument, '=');
                if (intEquals < 0)
                    lstPositional.Add(Unquote(strArgument));
                else
                {
                    string strValue = strArgument.Substring(intEquals + 1).Trim();
                    dicNamed[strArgument.Substring(0, intEquals).Trim()] = strValue.StartsWith("{") ? ProvideMarkup(strValue, xeContext) : (object)Unquote(strValue);
                }
            }
            switch (strName)
            {
                case "Binding":
                    Binding bBinding = new Binding(lstPositional.FirstOrDefault() ?? (string)(dicNamed.ContainsKey("Path") ? dicNamed["Path"] : "."));
                    foreach (KeyValuePair<string, object> kvp in dicNamed.Where(k => k.Key != "Path"))
                    {
                        PropertyInfo piBinding = typeof(Binding).GetProperty(kvp.Key);
                        piBinding.SetValue(bBinding, ConvertValue(kvp.Value, piBinding.PropertyType, piBinding, xeContext));
                    }
                    return bBinding;
                case "StaticResource":
                    return FindResource(lstPositional.FirstOrDefault() ?? (string)dicNamed["Key"]);
                case "x:Static":
                    string strMember = lstPositional[0];
                    int intLastDot = strMember.LastIndexOf('.');
                    Type tOwner = ResolveTypeName(strMember.Substring(0, intLastDot), xeContext);
                    string strMemberName = strMember.Substring(intLastDot + 1);
                    return (object)tOwner.GetField(strMemberName)?.GetValue(null) ?? tOwner.GetProperty(strMemberName).GetValue(null);
                case "x:Null":
                    return null;
                case "x:Type":
                    return ResolveTypeName(lstPositional[0], xeContext);
            }
            Type tExtension = ResolveTypeName(strName, xeContext);
            object objExtension = Activator.CreateInstance(tExtension);
            foreach (KeyValuePair<string, object> kvp in dicNamed)
            {
                PropertyInfo piExtension = tExtension.GetProperty(kvp.Key);
                piExtension.SetValue(objExtension, ConvertValue(kvp.Value, piExtension.PropertyType, piExtension, xeContext));
            }
            return ((IMarkupExtension)objExtension).ProvideValue(null);
        }

        private object FindResource(string strKey)
        {
            object objValue;
            for (int i = m_lstResources.Count - 1; i >= 0; i--)
                if (m_lstResources[i].TryGetValue(strKey, out objValue))
                    return objValue;
            ResourceDictionary rdFound = (m_objRoot as Element)?.FindResources(rd => rd.ContainsKey(strKey));
            if (rdFound == null && Application.Current?.ResourcesOrNull != null && Application.Current.Resources.ContainsKey(strKey))
                rdFound = Application.Current.Resources;
            if (rdFound == null)
                throw new XamlParseException("StaticResource not found for key " + strKey);
            return rdFound[strKey];
        }

        private static IEnumerable<string> SplitArguments(string strArguments)
        {
            int intDepth = 0, intStart = 0;
            bool blnQuoted = false;
            for (int i = 0; i <= strArguments.Length; i++)
            {
                if (i == strArguments.Length || (strArguments[i] == ',' && intDepth == 0 && !blnQuoted))
                {
                    string strPart = strArguments.Substring(intStart, i - intStart).Trim();
                    if (strPart.Length > 0)
                        yield return strPart;
                    intStart = i + 1;
                }
                else if (strArguments[i] == '\'')
                    blnQuoted = !blnQuoted;
                else if (!blnQuoted && strArguments[i] == '{')
                    intDepth++;
                else if (!blnQuoted && strArguments[i] == '}')
                    intDepth--;
            }
        }

        private static int IndexOfTopLevel(string strText, char chFind)
        {
            int intDepth = 0;
            bool blnQuoted = false;
            for (int i = 0; i < strText.Length; i++)
            {
                if (strText[i] == '\'')
                    blnQuoted = !blnQuoted;
                else if (!blnQuoted && strText[i] == '{')
                    intDepth++;
                else if (!blnQuoted && strText[i] == '}')
                    intDepth--;
                else if (!blnQuoted && intDepth == 0 && strText[i] == chFind)
                    return i;
            }
            return -1;
        }

        private static string Unquote(string strValue)
        {
            strValue = strValue.Trim();
            return strValue.Length >= 2 && strValue[0] == '\'' && strValue[strValue.Length - 1] == '\'' ? strValue.Substring(1, strValue.Length - 2) : strValue;
        }
    }
}

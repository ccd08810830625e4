/*
 * Gives a DynamicObject a fixed set of named, typed members chosen at construction, each starting
 * null, plus an attribute table for each member. Reads and writes made through dynamic go to
 * TryGetMember and TrySetMember, and GetCustomAttribute looks attributes up by member name and
 * exact attribute type.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

namespace SOLMEREX.Models
{
    public class DynamicClass : DynamicObject
    {
        private Dictionary<string, KeyValuePair<Type, object>> _fields;
        private Dictionary<string, Dictionary<Type, Attribute>> _attrributes;

        public DynamicClass(List<Field> fields)
        {
            _fields = new Dictionary<string, KeyValuePair<Type, object>>();
            // Dictionary.Add throws on a repeated FieldName, so each name may appear once. The
            // attribute dictionary stored below is the Field's own instance, so entries added to
            // it later are visible here.
            fields.ForEach(x => _fields.Add(x.FieldName, new KeyValuePair<Type, object>(x.FieldType, null)));

            _attrributes = new Dictionary<string, Dictionary<Type, Attribute>>();
            fields.ForEach(x => _attrributes.Add(x.FieldName, x.FieldAttributes));
        }

        // sets a given propety's value
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (_fields.ContainsKey(binder.Name))
            {
                var type = _fields[binder.Name].Key;
                // Null passes for any field type, value types included, and IsInstanceOfType
                // accepts derived types. A field typed object takes anything, while an int field
                // rejects a boxed long such as 5L.
                if (value == null || type.IsInstanceOfType(value))
                {
                    _fields[binder.Name] = new KeyValuePair<Type, object>(type, value);
                    return true;
                }
                else
                {
                    throw new Exception("Value " + value + " is not of type " + type.Name);
                }
            }
            // Returning false for an unknown name lets the dynamic binder raise its usual
            // missing-member error, whereas a type mismatch above throws directly.
            return false;
        }

        // gets a given property's value
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_fields.ContainsKey(binder.Name))
            {
                result = _fields[binder.Name].Value;
                return true;
            }
            result = null;
            return false;
        }

        // gets a given property's Attibute
        public Attribute GetCustomAttribute(MemberInfo mMemberInfo, Type tType)
        {
            if (_attrributes.ContainsKey(mMemberInfo.Name))
            {
                if (_attrributes[mMemberInfo.Name].ContainsKey(tType))
                    return _attrributes[mMemberInfo.Name][tType];
            }
            return null;
        }

        // custom class for stroing fields in constructor
        public class Field
        {
            public string FieldName;
            public Type FieldType;
            public Dictionary<Type, Attribute> FieldAttributes;
            public Field(string name, Type type)
            {
                FieldName = name;
                FieldType = type;
                FieldAttributes = new Dictionary<Type, Attribute>();
            }
        }
    }
}

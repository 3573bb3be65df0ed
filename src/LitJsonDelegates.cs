/*
 * Declares delegates for custom JSON import, export and wrapper creation, plus PropertyMetadata,
 * which pairs a reflected member with a field flag and its type.
 */
using System;
using System.Reflection;
using LitJson;

public delegate TValue
ImporterFunc<TJson, TValue> (TJson input);

public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

public delegate IJsonWrapper WrapperFactory ();

internal delegate void ExporterFunc (object obj, JsonWriter writer);

internal delegate object ImporterFunc (object input);

internal enum Condition
{
    InArray,
    InObject,
    NotAProperty,
    Property,
    Value
}

internal struct PropertyMetadata
{
    public MemberInfo Info;
    public bool IsField;
    public Type Type;
}

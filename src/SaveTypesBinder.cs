using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Lets BinaryFormatter read only the types a save holds: its root type and the types of its
/// serialized fields, in turn. Any other type named in the bytes stops the read.
/// </summary>
public class SaveTypesBinder : SerializationBinder
{
    private readonly HashSet<Type> allowed = new HashSet<Type>();

    public SaveTypesBinder(Type root)
    {
        Allow(root);
    }

    private void Allow(Type type)
    {
        if (type == null || !allowed.Add(type)) return;
        Allow(type.GetElementType());
        foreach (Type argument in type.GetGenericArguments()) Allow(argument);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!field.IsNotSerialized) Allow(field.FieldType);
        }
    }

    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName, false);
        if (type == null || !allowed.Contains(type))
        {
            throw new SerializationException("A save may not hold the type " + typeName);
        }
        return type;
    }
}

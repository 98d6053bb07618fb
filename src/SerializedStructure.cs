/*
 * Holds any serializable object as a byte array in a field that Unity can store. BinaryFormatter
 * writes the object graph into memory, and Get reads it back and casts it to the requested type.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class SerializedStructure {
    public byte[] bytes;

    // Create structure from serializable object.
    public SerializedStructure(object o) {
        Set(o);
    }

    // Set value of object.
    public void Set(object o) {
        BinaryFormatter f = new BinaryFormatter();
        MemoryStream m = new MemoryStream();
        // The object and everything it references must be marked serializable, or BinaryFormatter
        // throws.
        f.Serialize(m, o);
        bytes = m.ToArray();
    }

    // Deserialize and cast back onto official type.
    public T Get<T>() {
        BinaryFormatter f = new BinaryFormatter();
        MemoryStream m = new MemoryStream(bytes);
        // Asking for a type other than the stored one makes the cast throw.
        return (T)f.Deserialize(m);
    }
}

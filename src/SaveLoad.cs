/*
 * Binary save support. Stream extensions write raw bytes or a one-byte length prefix followed by
 * the data. Conversions use ASCII for strings and BitConverter for numbers. SaveLocation and
 * ActivationIndex are serializable value types. SaveLoad is an abstract ScriptableObject that
 * opens a file under `persistentDataPath` and hands the stream to a subclass's Serialize or
 * Deserialize.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using Steamworks;
using System.Text;
using UnityEngine.Rendering;

static class StreamExtensions {
  public static void WriteAll(this Stream stream, byte[] bytes) {
    stream.Write(bytes, 0, bytes.Length);
  }

  public static void WriteCount(this Stream stream, byte[] bytes) {
    // The length is stored as a single byte, so ReadCount reads back at most 255 bytes.
    stream.WriteByte((byte)bytes.Length);
    stream.Write(bytes, 0, bytes.Length);
  }

  public static byte[] ReadAll(this Stream stream, int count) {
    byte[] data = new byte[count];
    stream.Read(data, 0, count);
    return data;
  }

  public static byte ReadSingleByte(this Stream stream) {
    return (byte)stream.ReadByte();
  }

  public static byte[] ReadCount(this Stream stream) {
    byte length = (byte)stream.ReadByte();
    byte[] data = new byte[length];
    stream.Read(data, 0, length);
    return data;
  }
}

static class ByteConverter {
  public static byte[] ToBytes(this string v) {
    return Encoding.ASCII.GetBytes(v);
  }

  public static byte[] ToBytes(this float v) {
    // BitConverter uses the machine's byte order, and the matching Bytes methods read it back the
    // same way.
    return System.BitConverter.GetBytes(v);
  }

  public static byte[] ToBytes(this uint v) {
    return System.BitConverter.GetBytes(v);
  }

  public static string BytesToString(this byte[] b) {
    return Encoding.ASCII.GetString(b);
  }

  public static float BytesToFloat(this byte[] b) {
    return System.BitConverter.ToSingle(b, 0);
  }

  public static uint BytesToUint(this byte[] b) {
    return System.BitConverter.ToUInt32(b, 0);
  }
}

[System.Serializable]
public struct SaveLocation
{
  public string scene;
  public string point;

  public SaveLocation(GameObject gameObject) {
    scene = gameObject.scene.name;
    point = gameObject.name;
  }

  /// <summary>
  /// Two locations are equal when both the scene name and the object name match.
  /// </summary>
  public static bool operator ==(SaveLocation a, SaveLocation b) {
    return a.scene == b.scene && a.point == b.point;
  }

  public static bool operator !=(SaveLocation a, SaveLocation b) {
    return a.scene != b.scene || a.point != b.point;
  }
}

[System.Serializable]
public struct ActivationIndex{
	public uint context;
	/// <summary>
	/// The range attribute limits the value only in the inspector.
	/// </summary>
	[Range(0, 31)] public byte index;

  public ActivationIndex(uint context, byte index) {
    this.context = context;
    this.index = index;
  }
}

public abstract class SaveLoad : ScriptableObject
{
  protected abstract void Serialize(Stream stream);
  protected abstract void Deserialize(Stream stream);

  public void SaveToFile(string fileName) {
    // Demo builds never write save files.
    if (Settings.gameType == GameType.Demo)
      return;
    // File.Create replaces any existing file of that name.
    FileStream file = File.Create(Application.persistentDataPath + "/" + fileName);
    Serialize(file);
    file.Close();
  }

  public void FromFile(string fileName) {
    string path = Application.persistentDataPath + "/" + fileName;
    // A missing file leaves the object's current state as it is.
    if (File.Exists(path)) {
      FileStream file = File.Open(path, FileMode.Open);
      Deserialize(file);
      file.Close();
    }
  }
}

/*
 * Holds the persistent game state and converts it to and from a tagged byte stream. Serialize
 * writes a leading byte and then puts a tag byte before each group of fields. Deserialize reads
 * tags in any order until it meets one it does not know, so any group that is missing keeps its
 * current values. The static self instance is the live save: Save, Load and Reload move it between
 * memory, the savegame file and the game scene, and LoadInto copies an asset's values into it.
 * Activate sets a flag in the activation bits, then notifies listeners, the collect icon and
 * achievements.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
#nullable disable
internal static class ColorConversion
{
  /// <summary>
  /// Quantizes r, g and b to five levels (0 to 4) and alpha to 0 or 1, then packs them in base 5.
  /// Color(1, 0.5, 0, 1) gives 4 + 5·2 + 25·0 + 125·1 = 139, and the largest result, 249, still
  /// fits in a byte. Channels are expected to lie between 0 and 1.
  /// </summary>
  public static byte ToByte(this Color color)
  {
    byte num1 = (byte) Mathf.Round(color.r * 4f);
    byte num2 = (byte) Mathf.Round(color.g * 4f);
    byte num3 = (byte) Mathf.Round(color.b * 4f);
    byte num4 = (byte) Mathf.Round(color.a);
    return (byte) ((uint) num1 + 5U * (uint) num2 + 25U * (uint) num3 + (uint) num4 * 125U);
  }

  /// <summary>
  /// Undoes ToByte by peeling off base-5 digits: 139 gives r 4/4, g 2/4, b 0 and alpha 1.
  /// </summary>
  public static Color ToColor(this byte colorByte)
  {
    byte num1 = (byte) ((int) colorByte % 5);
    byte num2 = (byte) ((int) colorByte / 5);
    byte num3 = (byte) ((int) num2 % 5);
    byte num4 = (byte) ((int) num2 / 5);
    byte num5 = (byte) ((int) num4 % 5);
    byte num6 = (byte) ((int) num4 / 5);
    int num7 = (int) num6;
    return new Color((float) num1 / 4f, (float) num3 / 4f, (float) num5 / 4f, (float) num7);
  }

  /// <summary>
  /// Stores each channel, scaled to 0 to 255, in one byte of the result, with red lowest and alpha
  /// highest; opaque red becomes 0xFF0000FF.
  /// </summary>
  public static uint ToInt(this Color color)
  {
    int num1 = Mathf.RoundToInt(color.r * (float) byte.MaxValue);
    uint num2 = (uint) Mathf.RoundToInt(color.g * (float) byte.MaxValue) * 256U;
    uint num3 = (uint) Mathf.RoundToInt(color.b * (float) byte.MaxValue) * 65536U;
    uint num4 = (uint) Mathf.RoundToInt(color.a * (float) byte.MaxValue) * 16777216U;
    return (uint) num1 + num2 + num3 + num4;
  }

  /// <summary>
  /// Reverses ToInt by taking successive bytes from the low end.
  /// </summary>
  public static Color ToColor(this uint colorInt)
  {
    uint num1 = colorInt % 256U;
    uint num2 = colorInt / 256U;
    uint num3 = num2 % 256U;
    uint num4 = num2 / 256U;
    uint num5 = num4 % 256U;
    uint num6 = num4 / 256U;
    uint num7 = num6;
    return new Color((float) num1 / 255f, (float) num3 / 255f, (float) num5 / 255f, (float) num7 / 255f);
  }
}

/// <summary>
/// Square image of size by size pixels, each stored as a ToInt value in row-major order at index x
/// + y·size; a size of 0 marks an empty slot.
/// </summary>
[System.Serializable]
public struct PixelTextureData
{
  public byte size;
  private uint[] ints;

  public static PixelTextureData FromTexture(byte size, Texture2D texture)
  {
    PixelTextureData pixelTextureData;
    pixelTextureData.size = size;
    pixelTextureData.ints = new uint[(int) size * (int) size];
    for (int index1 = 0; index1 < (int) size; ++index1)
    {
      for (int index2 = 0; index2 < (int) size; ++index2)
        pixelTextureData.ints[index2 + index1 * (int) size] = texture.GetPixel(index2, index1).ToInt();
    }
    return pixelTextureData;
  }

  public Texture2D ToTexture()
  {
    // An empty slot has no texture; Savegame writes such a slot as its size byte alone.
    if (this.size == (byte) 0)
      return (Texture2D) null;
    // RGB24 has no alpha channel, so the stored alpha does not reach the texture; point filtering
    // keeps pixels hard-edged.
    Texture2D tex = new Texture2D((int) this.size, (int) this.size, TextureFormat.RGB24, false);
    tex.filterMode = FilterMode.Point;
    for (int index1 = 0; index1 < (int) this.size; ++index1)
    {
      for (int index2 = 0; index2 < (int) this.size; ++index2)
        tex.SetPixel(index2, index1, this.ints[index2 + index1 * (int) this.size].ToColor());
    }
    // Sends the SetPixel changes to the GPU.
    tex.Apply();
    return tex;
  }

  public byte[] ToBytes()
  {
    byte[] numArray = new byte[this.ints.Length * 4];
    for (int index1 = 0; index1 < this.ints.Length; ++index1)
    {
      byte[] bytes = ByteConverter.ToBytes(this.ints[index1]);
      for (int index2 = 0; index2 < 4; ++index2)
        numArray[index1 * 4 + index2] = bytes[index2];
    }
    return numArray;
  }

  /// <summary>
  /// Expects at least size·size·4 bytes, four per pixel; size 16 reads 1024 bytes.
  /// </summary>
  public PixelTextureData(byte size, byte[] bytes)
  {
    this.size = size;
    this.ints = new uint[(int) size * (int) size];
    for (int index = 0; index < this.ints.Length; ++index)
    {
      uint uint32 = System.BitConverter.ToUInt32(bytes, index * 4);
      this.ints[index] = uint32;
    }
  }
}

/// <summary>
/// Packs two stats into one byte: healing in the low four bits and stamina in the high four, each
/// from 0 to 15.
/// </summary>
[System.Serializable]
public struct OutfitInfo
{
  public byte value;

  public byte healing => (byte) ((uint) this.value % 16U);

  public byte stamina => (byte) ((uint) this.value / 16U);

  public void IncreaseHealing(byte value) => this.value += value;

  /// <summary>
  /// Stamina lives in the high nibble, so each point of stamina adds 16 to value.
  /// </summary>
  public void IncreaseStamina(byte value) => this.value += (byte) ((uint) value * 16U);

  public OutfitInfo(byte value) => this.value = value;

  /// <summary>
  /// Index 0 selects healing; any other index selects stamina.
  /// </summary>
  public byte Value(int index)
  {
    switch (index)
    {
      case 0:
        return this.healing;
      default:
        return this.stamina;
    }
  }

  public byte ToByte() => (byte) ((uint) this.healing + 16U * (uint) this.stamina);

  /// <summary>
  /// Returns -1 while healing plus stamina is at most 2, then adds one level per ten points above
  /// 2: sums 3 to 11 give 0, and sums 12 to 21 give 1. The starting value 17 (healing 1, stamina 1)
  /// sums to 2 and gives -1.
  /// </summary>
  public int level
  {
    get
    {
      int num = (int) this.healing + (int) this.stamina;
      return num <= 2 ? -1 : (num - 2) / 10;
    }
  }
}

[CreateAssetMenu(menuName = "Quests/Game State")]
public sealed class Savegame : SaveLoad
{
  public static Savegame self;
  public string description;
  public string player;
  public SaveLocation location;
  public byte mainQuest;
  public uint coinCount;
  public byte extraLifeCount;
  public byte currentOutfit;
  public uint swaps;
  public byte[] progress = new byte[30];
  public BitStorage activated = new BitStorage();
  public byte heartContainerCount = 3;
  public PixelTextureData[] customTextures = new PixelTextureData[30];
  /// <summary>
  /// 17 means healing 1 and stamina 1 for the first outfit; the other two outfits start at zero.
  /// </summary>
  public OutfitInfo[] outfitInfos = new OutfitInfo[3]
  {
    new OutfitInfo((byte) 17),
    new OutfitInfo(),
    new OutfitInfo()
  };
  public bool pixelmodeActive = true;

  public Savegame(string player, SaveLocation location)
  {
    this.player = player;
    this.location = location;
  }

  private void Apply()
  {
    PlayerInfo.blocked = false;
    PlayerInfo.FinishPixelmode();
    SceneManager.LoadScene(2);
  }

  protected sealed override void Serialize(Stream stream)
  {
    // Deserialize reads and discards the leading byte. Each later WriteByte of a small constant is
    // a tag that Deserialize switches on, so the tag numbers must match between the two methods.
    stream.WriteByte((byte) 1);
    stream.WriteByte((byte) 1);
    // Count-prefixed writes are read back with ReadCount, and fixed-size writes with ReadAll of
    // the same length.
    stream.WriteCount(this.activated.ToBytes());
    stream.WriteByte((byte) 2);
    stream.WriteCount(this.progress);
    stream.WriteByte((byte) 3);
    stream.WriteByte(this.mainQuest);
    stream.WriteByte((byte) 4);
    stream.WriteCount(ByteConverter.ToBytes(this.location.scene));
    stream.WriteCount(ByteConverter.ToBytes(this.location.point));
    stream.WriteByte((byte) 5);
    stream.WriteCount(ByteConverter.ToBytes(this.player));
    stream.WriteByte((byte) 6);
    stream.WriteAll(ByteConverter.ToBytes(this.coinCount));
    stream.WriteByte((byte) 7);
    stream.WriteByte(this.heartContainerCount);
    stream.WriteByte(this.extraLifeCount);
    stream.WriteByte((byte) 8);
    // Both the texture count and each size are single bytes. Only textures with a nonzero size are
    // followed by pixel bytes, and Deserialize relies on the size to know how many bytes to read.
    stream.WriteByte((byte) this.customTextures.Length);
    foreach (PixelTextureData customTexture in this.customTextures)
    {
      stream.WriteByte(customTexture.size);
      if (customTexture.size != (byte) 0)
        stream.WriteAll(customTexture.ToBytes());
    }
    stream.WriteByte((byte) 9);
    stream.WriteByte(this.currentOutfit);
    stream.WriteByte((byte) 10);
    stream.WriteByte((byte) this.outfitInfos.Length);
    foreach (OutfitInfo outfitInfo in this.outfitInfos)
      stream.WriteByte(outfitInfo.ToByte());
    stream.WriteByte((byte) 11);
    stream.WriteAll(ByteConverter.ToBytes(this.swaps));
    stream.WriteByte((byte) 12);
    stream.WriteByte(this.pixelmodeActive ? (byte) 1 : (byte) 0);
  }

  protected sealed override void Deserialize(Stream stream)
  {
    stream.ReadByte();
    bool reading = true;
    while (reading)
    {
      // Stream.ReadByte returns -1 at the end of the stream; like any unknown tag, that falls to
      // default and ends the loop.
      switch (stream.ReadByte())
      {
        case 1:
          this.activated = new BitStorage(stream.ReadCount());
          continue;
        case 2:
          this.progress = stream.ReadCount();
          continue;
        case 3:
          this.mainQuest = stream.ReadSingleByte();
          continue;
        case 4:
          this.location.scene = ByteConverter.BytesToString(stream.ReadCount());
          this.location.point = ByteConverter.BytesToString(stream.ReadCount());
          continue;
        case 5:
          this.player = ByteConverter.BytesToString(stream.ReadCount());
          continue;
        case 6:
          this.coinCount = ByteConverter.BytesToUint(stream.ReadAll(4));
          continue;
        case 7:
          this.heartContainerCount = stream.ReadSingleByte();
          this.extraLifeCount = stream.ReadSingleByte();
          continue;
        case 8:
          byte num1 = stream.ReadSingleByte();
          this.customTextures = new PixelTextureData[(int) num1];
          for (int index = 0; index < (int) num1; ++index)
          {
            byte size = stream.ReadSingleByte();
            // Slots with size 0 have no pixel bytes and keep their default value, so ToTexture
            // returns null for them.
            if (size != (byte) 0)
            {
              byte[] bytes = stream.ReadAll((int) size * (int) size * 4);
              this.customTextures[index] = new PixelTextureData(size, bytes);
            }
          }
          continue;
        case 9:
          this.currentOutfit = stream.ReadSingleByte();
          continue;
        case 10:
          byte num2 = stream.ReadSingleByte();
          this.outfitInfos = new OutfitInfo[(int) num2];
          for (int index = 0; index < (int) num2; ++index)
            this.outfitInfos[index] = new OutfitInfo(stream.ReadSingleByte());
          continue;
        case 11:
          this.swaps = ByteConverter.BytesToUint(stream.ReadAll(4));
          continue;
        case 12:
          this.pixelmodeActive = (int) stream.ReadSingleByte() > 0;
          continue;
        default:
          reading = false;
          break;
      }
    }
    // After reading, progress entry 9 in state 7 or 8 is set back to 6 and the location moves to
    // the Schild scene and point, so a load never resumes in those two states. This needs progress
    // to hold at least ten entries.
    switch (this.progress[9])
    {
      case 7:
      case 8:
        this.progress[9] = (byte) 6;
        this.location.scene = "Schild";
        this.location.point = "Schild";
        break;
    }
  }

  public static void Save() => Savegame.self.SaveToFile("savegame.dat");

  /// <summary>
  /// Reads the file into the live state; Apply then unblocks the player, ends pixel mode and loads
  /// build scene 2.
  /// </summary>
  public static void Load()
  {
    Savegame.self.FromFile("savegame.dat");
    Savegame.self.Apply();
  }

  /// <summary>
  /// Writes the in-memory state to the file and restarts scene 2 from it; the file is not read
  /// back.
  /// </summary>
  public static void Reload()
  {
    Savegame self = Savegame.self;
    self.SaveToFile("savegame.dat");
    self.Apply();
  }

  /// <summary>
  /// Copies this object's values into the live Savegame.self and creates it on first use; an empty
  /// scene name is replaced by the active scene's name. Arrays and the activation bits are cloned,
  /// so later changes to the live state do not alter this object's arrays or flags.
  /// </summary>
  public void LoadInto()
  {
    SaveLocation saveLocation = this.location;
    if (saveLocation.scene == "")
      saveLocation.scene = SceneManager.GetActiveScene().name;
    // Compares as UnityEngine.Object so that Unity's own null check is used.
    if ((UnityEngine.Object) Savegame.self == (UnityEngine.Object) null)
    {
      Savegame.self = new Savegame(this.player, saveLocation);
    }
    else
    {
      Savegame.self.location = saveLocation;
      Savegame.self.player = this.player;
    }
    Savegame.self.mainQuest = this.mainQuest;
    Savegame.self.progress = (byte[]) this.progress.Clone();
    Savegame.self.activated = this.activated.Clone();
    Savegame.self.coinCount = this.coinCount;
    Savegame.self.heartContainerCount = this.heartContainerCount;
    Savegame.self.extraLifeCount = this.extraLifeCount;
    Savegame.self.customTextures = (PixelTextureData[]) this.customTextures.Clone();
    Savegame.self.currentOutfit = this.currentOutfit;
    Savegame.self.outfitInfos = (OutfitInfo[]) this.outfitInfos.Clone();
  }

  public static void Activate(ActivationIndex index)
  {
    Savegame.Activate(index.context, index.index);
  }

  public static void Activate(uint context, byte index)
  {
    // Sets the flag first so that count includes it; activating a flag that is already set fires
    // every listener and check again.
    Savegame.self.activated.Add(context, (uint) index);
    byte count = Savegame.self.activated.Count(context);
    // Listeners registered for this exact context and index are told to activate locally.
    if (ContextEvent.contextEvents.ContainsKey(new ActivationIndex(context, index)))
    {
      foreach (ContextEvent contextEvent in ContextEvent.contextEvents[new ActivationIndex(context, index)])
        contextEvent.ActivateLocal();
    }
    if (ContextCountEvent.contextCountEvents.ContainsKey(context))
    {
      foreach (ContextCountEvent contextCountEvent in ContextCountEvent.contextCountEvents[context])
      {
        // Checks each listener's own context again before passing it the new count.
        if ((int) context == (int) contextCountEvent.context)
          contextCountEvent.SetLocalCount(count);
      }
    }
    if (context == Pixelbear.collectContext)
      ChangeTexturesInScene.ApplyTextures();
    CollectIcon.DisplayIcon(context, count);
    switch (context)
    {
      case 8:
        AchievementManager.Unlock(Achievement.RescueFood);
        break;
      case 12:
        AchievementManager.Unlock(Achievement.RescueAllPixels);
        break;
      case 16:
        AchievementManager.Unlock(Achievement.RescueDiary);
        break;
      case 18:
        // The count over bits 0 to 30 equals 31 only when all 31 of those flags are set.
        if (Savegame.self.activated.Count(context, 0, 30U) != (byte) 31)
          break;
        AchievementManager.Unlock(Achievement.RescueAll);
        break;
      case 21:
        AchievementManager.Unlock(Achievement.RescueAyleen);
        // RescueAyleen unlocks on any flag in context 21; RescueCouriers also needs flags 1 to 4
        // all set.
        if (Savegame.self.activated.Count(context, 1, 4U) != (byte) 4)
          break;
        AchievementManager.Unlock(Achievement.RescueCouriers);
        break;
      case 22:
        if (index != (byte) 26)
          break;
        AchievementManager.Unlock(Achievement.RescueParl);
        break;
      case 23:
        AchievementManager.Unlock(Achievement.FindQueenBee);
        break;
      case 32:
        if (index != (byte) 2)
          break;
        AchievementManager.Unlock(Achievement.BeatSkulrok);
        break;
    }
  }
}

/*
 * Stores on/off flags grouped by context: each context owns one 32-bit word in data, and flag n of
 * that context is bit n of that word. Writers pad the list with zero words when needed. Readers
 * treat a context past the end as all clear, so reading never allocates. The words can be turned
 * into four bytes each and rebuilt from such bytes.
 */
using System.Collections.Generic;
using System.Linq;
using UltEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
#nullable disable
[System.Serializable]
public sealed class BitStorage
{
  /// <summary>
  /// One word per context, indexed by context number; flags use bit positions 0 to 31.
  /// </summary>
  public List<uint> data;

  public BitStorage() => this.data = new List<uint>();

  public void Add(ActivationIndex index) => this.Add(index.context, (uint) index.index);

  public bool Contains(ActivationIndex index) => this.Contains(index.context, (uint) index.index);

  public void Toggle(ActivationIndex index) => this.Toggle(index.context, (uint) index.index);

  public void Remove(ActivationIndex index) => this.Remove(index.context, (uint) index.index);

  public void Add(uint context, uint index)
  {
    // Pads with zero words so that data[context] exists; for example, context 3 on an empty list
    // adds four words.
    while (this.data.Count <= context)
      this.data.Add(0U);
    this.data[(int) context] |= 1U << (int) index;
  }

  public bool Contains(uint context, uint index)
  {
    return this.data.Count > context && ((int) this.data[(int) context] & 1 << (int) index) != 0;
  }

  public void Toggle(uint context, uint index)
  {
    while (this.data.Count <= context)
      this.data.Add(0U);
    this.data[(int) context] ^= 1U << (int) index;
  }

  public void Remove(uint context, uint index)
  {
    // Clears by toggling only when the bit is set, so removing an unset flag changes nothing and
    // never grows the list.
    if (!this.Contains(context, index))
      return;
    this.Toggle(context, index);
  }

  public void Set(uint context, uint index, bool value)
  {
    // Toggles only when the stored state differs from value, so Set with false on a missing
    // context returns early without growing the list.
    if (this.Contains(context, index) == value)
      return;
    this.Toggle(context, index);
  }

  /// <summary>
  /// Clears each set bit as it counts it and stops once none remain; for example, 0b1010 counts bit
  /// 1, then bit 3, and gives 2.
  /// </summary>
  public byte Count(uint context)
  {
    if (context >= this.data.Count)
      return 0;
    uint bits = this.data[(int) context];
    byte count = 0;
    uint bit = 1;
    while (bits > 0U)
    {
      if ((bit & bits) != 0U)
      {
        bits ^= bit;
        ++count;
      }
      bit <<= 1;
    }
    return count;
  }

  public byte Count(uint context, uint max) => this.Count(context, 0, max);

  /// <summary>
  /// Counts set bits from min to max inclusive and stops early once the word has no set bits left;
  /// Count(c, 1, 4) on 0b11110 gives 4. It expects min to be no greater than max.
  /// </summary>
  public byte Count(uint context, int min, uint max)
  {
    if (context >= this.data.Count)
      return 0;
    uint bits = this.data[(int) context];
    byte count = 0;
    int position = min;
    while (bits > 0U)
    {
      uint bit = 1U << position;
      if ((bit & bits) != 0U)
      {
        bits ^= bit;
        ++count;
      }
      if (position != max)
        ++position;
      else
        break;
    }
    return count;
  }

  public void Clear(uint context)
  {
    if (context >= this.data.Count)
      return;
    this.data[(int) context] = 0U;
  }

  /// <summary>
  /// Returns set bit positions in ascending order in an array sized by Count; for example, the word
  /// 0b101 gives {0, 2}.
  /// </summary>
  public uint[] Indices(uint context)
  {
    if (context >= this.data.Count)
      return new uint[0];
    uint[] indices = new uint[this.Count(context)];
    uint position = 0;
    uint bits = this.data[(int) context];
    uint index = 0;
    uint bit = 1;
    while (bits > 0U)
    {
      if ((bit & bits) != 0U)
      {
        bits ^= bit;
        indices[index++] = position;
      }
      ++position;
      bit <<= 1;
    }
    return indices;
  }

  public BitStorage Clone()
  {
    return new BitStorage() { data = new List<uint>(this.data) };
  }

  public byte[] ToBytes()
  {
    byte[] result = new byte[this.data.Count * 4];
    for (int index = 0; index < this.data.Count; ++index)
    {
      byte[] bytes = ByteConverter.ToBytes(this.data[index]);
      for (int byteIndex = 0; byteIndex < 4; ++byteIndex)
        result[index * 4 + byteIndex] = bytes[byteIndex];
    }
    return result;
  }

  /// <summary>
  /// Reads four bytes per word and ignores any bytes after the last full group of four, so 10 bytes
  /// give two words.
  /// </summary>
  public BitStorage(byte[] bytes)
  {
    this.data = new List<uint>();
    int count = bytes.Length / 4;
    for (int index = 0; index < count; ++index)
    {
      uint bits = System.BitConverter.ToUInt32(bytes, index * 4);
      this.data.Add(bits);
    }
  }
}

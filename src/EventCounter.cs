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
  public List<uint> data;

  public BitStorage() => this.data = new List<uint>();

  public void Add(ActivationIndex index) => this.Add(index.context, (uint) index.index);

  public bool Contains(ActivationIndex index) => this.Contains(index.context, (uint) index.index);

  public void Toggle(ActivationIndex index) => this.Toggle(index.context, (uint) index.index);

  public void Remove(ActivationIndex index) => this.Remove(index.context, (uint) index.index);

  public void Add(uint context, uint index)
  {
    while ((long) this.data.Count <= (long) context)
      this.data.Add(0U);
    this.data[(int) context] |= 1U << (int) index;
  }

  public bool Contains(uint context, uint index)
  {
    return (long) this.data.Count > (long) context && ((int) this.data[(int) context] & 1 << (int) index) != 0;
  }

  public void Toggle(uint context, uint index)
  {
    while ((long) this.data.Count <= (long) context)
      this.data.Add(0U);
    this.data[(int) context] ^= 1U << (int) index;
  }

  public void Remove(uint context, uint index)
  {
    if (!this.Contains(context, index))
      return;
    this.Toggle(context, index);
  }

  public void Set(uint context, uint index, bool value)
  {
    if (this.Contains(context, index) == value)
      return;
    this.Toggle(context, index);
  }

  public byte Count(uint context)
  {
    if ((long) context >= (long) this.data.Count)
      return 0;
    uint num1 = this.data[(int) context];
    byte num2 = 0;
    uint num3 = 1;
    while (num1 > 0U)
    {
      if ((num3 & num1) != 0U)
      {
        num1 ^= num3;
        ++num2;
      }
      num3 <<= 1;
    }
    return num2;
  }

  public byte Count(uint context, uint max) => this.Count(context, 0, max);

  public byte Count(uint context, int min, uint max)
  {
    if ((long) context >= (long) this.data.Count)
      return 0;
    uint num1 = this.data[(int) context];
    byte num2 = 0;
    int num3 = min;
    while (num1 > 0U)
    {
      uint num4 = 1U << num3;
      if ((num4 & num1) != 0U)
      {
        num1 ^= num4;
        ++num2;
      }
      if ((long) num3 != (long) max)
        ++num3;
      else
        break;
    }
    return num2;
  }

  public void Clear(uint context)
  {
    if ((long) context >= (long) this.data.Count)
      return;
    this.data[(int) context] = 0U;
  }

  public uint[] Indices(uint context)
  {
    if ((long) context >= (long) this.data.Count)
      return new uint[0];
    uint[] indices = new uint[(int) this.Count(context)];
    uint num1 = 0;
    uint num2 = this.data[(int) context];
    uint index = 0;
    uint num3 = 1;
    while (num2 > 0U)
    {
      if ((num3 & num2) != 0U)
      {
        num2 ^= num3;
        indices[index++] = num1;
      }
      ++num1;
      num3 <<= 1;
    }
    return indices;
  }

  public BitStorage Clone()
  {
    return new BitStorage() { data = new List<uint>((IEnumerable<uint>) this.data) };
  }

  public byte[] ToBytes()
  {
    byte[] numArray = new byte[this.data.Count * 4];
    for (int index1 = 0; index1 < this.data.Count; ++index1)
    {
      byte[] bytes = ByteConverter.ToBytes(this.data[index1]);
      for (int index2 = 0; index2 < 4; ++index2)
        numArray[index1 * 4 + index2] = bytes[index2];
    }
    return numArray;
  }

  public BitStorage(byte[] bytes)
  {
    this.data = new List<uint>();
    int num1 = bytes.Length / 4;
    for (int index = 0; index < num1; ++index)
    {
      uint num2 = System.BitConverter.ToUInt32(bytes, index * 4);
      this.data.Add(num2);
    }
  }
}

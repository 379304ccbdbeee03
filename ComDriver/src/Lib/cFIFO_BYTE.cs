/*
 * Stores bytes in a fixed-size ring buffer for first-in, first-out use. Two running totals of
 * bytes written and consumed give the fill level by their difference, while two array indices mark
 * where the next write and read land. Transfers that cross the array's end are split into one copy
 * up to the end and one from the start. Calls that lack room or data return false and copy
 * nothing, and Read can peek without consuming.
 */
using System;

namespace ComDriver.Lib
{
  public class cFIFO_BYTE
  {
    byte[] FIFOBuffer;

    /// <summary>
    /// Running totals that may wrap past uint.MaxValue; only their difference is used.
    /// </summary>
    uint ReadCount,
         WriteCount;

    int ReadPointer,
        WritePointer;

    int TotalItemCount;

    public cFIFO_BYTE(int Size)
    {
      FIFOBuffer = new byte[Size];
      ReadCount = WriteCount = 0;
      ReadPointer = WritePointer = 0;
      TotalItemCount = Size;
    }

    public void Clear()
    {
      ReadCount = WriteCount = 0;
      ReadPointer = WritePointer = 0;
    }

    public int TotalSize() { return TotalItemCount; }

    public int FreeSpace()
    {
      return (int)(TotalItemCount - (ReadCount <= WriteCount ? WriteCount - ReadCount : (uint)(uint.MaxValue - (ReadCount - WriteCount) + 1)));
    }

    public int Count()
    {
      if (ReadCount <= WriteCount)
        return (int)(WriteCount - ReadCount);
      else
      {
        // Handles a write total that has wrapped: ReadCount 4294967290 and WriteCount 4 give a =
        // 6, so Count is 10.
        int a = (int)(uint.MaxValue - ReadCount) + 1;
        return a + (int)WriteCount;
      }
    }

    public bool Write(byte[] data, int NbOfData)
    {
      if (FreeSpace() < NbOfData)
        return false;

      int DataOffset;

      // Uses >= so that reaching the end exactly also resets WritePointer to 0. With 8 bytes,
      // WritePointer 6 and 5 bytes to write, 2 go to indices 6 and 7 and 3 to indices 0 to 2,
      // leaving WritePointer at 3.
      if (WritePointer + NbOfData >= TotalItemCount)
      {
        DataOffset = TotalItemCount - WritePointer;
        System.Buffer.BlockCopy(data, 0, FIFOBuffer, WritePointer, DataOffset);

        WritePointer = 0;
        NbOfData -= DataOffset;

        WriteCount += (uint)DataOffset;
      }
      else
        DataOffset = 0;

      if (NbOfData > 0)
      {
        System.Buffer.BlockCopy(data, DataOffset, FIFOBuffer, WritePointer, NbOfData);
        WritePointer += NbOfData;
      }

      WriteCount += (uint)NbOfData;

      return true;
    }

    public bool Write(byte[] data, int offset, int NbOfData)
    {
      if (FreeSpace() < NbOfData)
        return false;

      int DataOffset;

      if (WritePointer + NbOfData >= TotalItemCount)
      {
        DataOffset = TotalItemCount - WritePointer;
        System.Buffer.BlockCopy(data, offset, FIFOBuffer, WritePointer, DataOffset);

        WritePointer = 0;
        NbOfData -= DataOffset;

        WriteCount += (uint)DataOffset;
        // Moves the source position past the bytes already copied, so the second copy continues
        // from offset plus that count.
        DataOffset += offset;
      }
      else
        DataOffset = offset;

      if (NbOfData > 0)
      {
        System.Buffer.BlockCopy(data, DataOffset, FIFOBuffer, WritePointer, NbOfData);
        WritePointer += NbOfData;
      }

      WriteCount += (uint)NbOfData;

      return true;
    }

    public bool Read(ref byte[] data, int NbOfData, bool Consume)
    {
      if (Count() < NbOfData)
        return false;

      // With Consume false, the copy uses a local pointer and leaves both the total and
      // ReadPointer untouched, so the same bytes can be read again.
      if (Consume)
        ReadCount += (uint)NbOfData;

      int DataOffset;
      int ReadPtr = ReadPointer;

      if (ReadPtr + NbOfData >= TotalItemCount)
      {
        DataOffset = TotalItemCount - ReadPtr;

        System.Buffer.BlockCopy(FIFOBuffer, ReadPtr, data, 0, DataOffset);
        ReadPtr = 0;
        NbOfData -= DataOffset;
      }
      else
        DataOffset = 0;

      if (NbOfData > 0)
      {
        System.Buffer.BlockCopy(FIFOBuffer, ReadPtr, data, DataOffset, NbOfData);
        ReadPtr += NbOfData;
      }

      if (Consume)
        ReadPointer = ReadPtr;

      return true;
    }

    public bool Read(ref byte[] data, int offset, int NbOfData, bool Consume)
    {
      if (Count() < NbOfData)
        return false;

      if (Consume)
        ReadCount += (uint)NbOfData;

      int DataOffset;
      int ReadPtr = ReadPointer;

      if (ReadPtr + NbOfData >= TotalItemCount)
      {
        DataOffset = TotalItemCount - ReadPtr;

        System.Buffer.BlockCopy(FIFOBuffer, ReadPtr, data, offset, DataOffset);
        ReadPtr = 0;
        NbOfData -= DataOffset;
        DataOffset += offset;
      }
      else
        DataOffset = offset;

      if (NbOfData > 0)
      {
        System.Buffer.BlockCopy(FIFOBuffer, ReadPtr, data, DataOffset, NbOfData);
        ReadPtr += NbOfData;
      }

      if (Consume)
        ReadPointer = ReadPtr;

      return true;
    }

    public bool Consume(int NbOfData)
    {
      if (Count() < NbOfData)
        return false;

      ReadCount += (uint)NbOfData;
      // Advances the read position without copying, wrapping to the array start the same way Read
      // does.
      if (ReadPointer + NbOfData >= TotalItemCount)
      {
        NbOfData -= TotalItemCount - ReadPointer;
        ReadPointer = 0;
      }

      ReadPointer += NbOfData;

      return true;
    }


  }
}

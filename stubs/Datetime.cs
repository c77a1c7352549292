// Stand-in for the maker's date/time interface package (Ixvera.IFace.Datetime): only the members
// src/ calls.
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Datetime {
  public interface IInterfaceBrokers {
    InterfaceBroker Datetime { get; }
  }

  public class InterfaceBroker {
  }

  public class DateTime {
    public DateTime(int year, int month, int day, int hour, int minute, int second) {
      Year = year;
      Month = month;
      Day = day;
      Hour = hour;
      Minute = minute;
      Second = second;
    }

    public int Year { get; }
    public int Month { get; }
    public int Day { get; }
    public int Hour { get; }
    public int Minute { get; }
    public int Second { get; }
  }

  public static class DateTimeMarshaller {
    public static int SizeOf(DateTime value) {
      return 6 * IntMarshaller.SIZE_OF;
    }

    public static void Encode(BinaryWriter toSend, DateTime value, ConnectionHandler ch, IInterfaceBrokers brokers) {
      toSend.Write(value.Year);
      toSend.Write(value.Month);
      toSend.Write(value.Day);
      toSend.Write(value.Hour);
      toSend.Write(value.Minute);
      toSend.Write(value.Second);
    }

    public static DateTime Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      return new DateTime(data.ReadInt32(), data.ReadInt32(), data.ReadInt32(),
        data.ReadInt32(), data.ReadInt32(), data.ReadInt32());
    }
  }
}

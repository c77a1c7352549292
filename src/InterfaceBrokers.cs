/*
 * Holds one broker per module, cosi and datetime, so that marshallers can reach the factories for
 * both through a single object.
 */
using Ipc2 = Ixvera.Proglibs.Ipc2;
using Dus = Ixvera.Proglibs.Dus.Dus;

namespace Ixvera.IFace.Cosi {
  public class InterfaceBrokers : IInterfaceBrokers, Ixvera.IFace.Datetime.IInterfaceBrokers {
    public InterfaceBrokers() {
      Datetime = new Ixvera.IFace.Datetime.InterfaceBroker();
      Cosi = new InterfaceBroker();
    }

    public Ixvera.IFace.Datetime.InterfaceBroker Datetime { get; }
    public InterfaceBroker Cosi { get; }
  }
}

using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
    public static class FilesharingManagementMarshaller
    {
        /// <summary>
        /// Interface values travel as a 4-byte stub id, whatever the object holds.
        /// </summary>
        public static int SizeOf(IFilesharingManagement value)
        {
            // Only need space for a stub or proxy identifier
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IFilesharingManagement filesharingManagement, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // On the client, the object must already be a proxy. Its StubId points the server back
            // to the server-side original.
            if (!ch.IsServer)
            {
                // We're the client and need a remote instance in the host process
                // Inform the host process about new instance
                IProxy proxy = filesharingManagement as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // We're the server and want to expose an object which resides on the host side
                // to the client. Create a stub for this specific instance.
                IStub stub = ch.GetOrCreateStub(filesharingManagement, typeof(IFilesharingManagement), (key, id, handler) => brokers.Cosi.MakeFilesharingManagementStub(key, id, handler, brokers, filesharingManagement));
                toSend.Write(stub.Id);
            }
        }

        public static IFilesharingManagement Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IFilesharingManagement result = null;
            int id = data.ReadInt32();
            if (!ch.IsServer)
            {
                // We're on the client and need a handle to a created object on the server
                result = ch.GetOrCreateProxy(id, (stubId, handler) => brokers.Cosi.MakeFilesharingManagementProxy(stubId, handler, brokers)) as IFilesharingManagement;
            }
            else
            {
                // We're on the server and need a handle to retain the object from the client
                IStub stub = ch.GetStub(id);
                result = brokers.Cosi.GetFilesharingManagementInstance(stub);
            }

            return result;
        }
    }
}

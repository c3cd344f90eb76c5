using System;
using X3D;

namespace InkWars
{
    /// <summary>
    /// Carries new units, the current state of objects, and the IDs of dead objects. The arrays are
    /// sized at construction and filled through the Add methods.
    /// </summary>
    public class SyncMessage : enMessage
    {
        private int newUnitIdx = 0;
        private int objIdx = 0;
        private int deadObjIdx = 0;
        private NewUnitData[] newUnits = null;
        private ObjectData[] objs = null;
        private int[] deadObjs = null;

        public SyncMessage(Player sender) : base((int) MessageType.Sync, sender)
        {
        }

        /// <summary>
        /// The counts must be exact. Each Add fills the next slot, so adding more than the count
        /// throws, and adding fewer leaves default entries that are still sent.
        /// </summary>
        public SyncMessage(int numNewUnits, int numObjects, int numDeadObjects) : base((int) MessageType.Sync, Player.InteractivePlayer)
        {
            newUnits = new NewUnitData[numNewUnits];
            objs = new ObjectData[numObjects];
            deadObjs = new int[numDeadObjects];
        }

        // Called after constructing the message to add a dead unit to the list of updated units
        public void AddDeadWorldObject(WorldObject obj)
        {
            // IDs go out as ushort, so only their low 16 bits reach the receiver.
            deadObjs[deadObjIdx++] = obj.ID;
        }

        // Called after constructing the message to add a unit made since the last sync
        public void AddNewUnit(Unit unit)
        {
            // The ID is narrowed to ushort, and the type and face to byte. The position is sent as
            // floats, not grid cells.
            newUnits[newUnitIdx++] = new NewUnitData(unit.Owner.NetworkID, (ushort) unit.ID, (byte) unit.Type, (byte) unit.CubeFace.ID, unit.Position.X, unit.Position.Z);
        }

        // Called after constructing the message to add the current state of an object
        public void AddWorldObject(WorldObject obj)
        {
            // Hit points are rounded up before narrowing, so 0.2 is sent as 1, not 0.
            objs[objIdx++] = new ObjectData((ushort) obj.ID, obj.Position.X, obj.Position.Z, (ushort) Math.Ceiling(obj.HitPoints), (byte) obj.CubeFace.ID);
        }

        // Struct for population values for specific player states
        public struct NewUnitData
        {
            public int playerNetworkID;
            public ushort id;
            public byte type;
            public byte faceID;
            public float x; // must be real values - we don't want to send actual grid coordinates since they'll be different on client runs
            public float z;

            public NewUnitData(int playerNetworkID, ushort id, byte type, byte faceID, float x, float z)
            {
                this.playerNetworkID = playerNetworkID;
                this.id = id;
                this.type = type;
                this.faceID = faceID;
                this.x = x;
                this.z = z;
            }
        }
        
        // Struct for object current state
        public struct ObjectData
        {
            public ushort id;
            public float x;
            public float z;
            public ushort hitpoints;
            public byte faceID;

            public ObjectData(ushort id, float x, float z, ushort hitpoints, byte faceID)
            {
                this.id = id;
                this.x = x;
                this.z = z;
                this.hitpoints = hitpoints;
                this.faceID = faceID;
            }
        }

        // Not used on server - this data comes in through the wire
        public NewUnitData[] NewUnits { get { return newUnits; } }
        public ObjectData[] Objects { get { return objs; } }
        public int[] DeadObjects { get { return deadObjs; } }
        

        /// <summary>
        /// Three 4-byte counts plus the raw struct sizes; dead IDs take 2 bytes each. For example,
        /// 2 new units, 3 objects and 5 dead objects come to 12 + 2*sizeof(NewUnitData) +
        /// 3*sizeof(ObjectData) + 10 bytes.
        /// </summary>
        public override unsafe uint CalculateSize()
        {
            return base.CalculateSize() + sizeof(int) + (uint)(newUnits.Length * sizeof(NewUnitData)) + sizeof(int) + (uint)(objs.Length * sizeof(ObjectData)) + sizeof(int) + (uint)(deadObjs.Length * sizeof(ushort));
        }

        // Each array goes as its length followed by the structs as they are in memory; dead IDs go as ushorts
        public override unsafe uint WriteToBuffer(ref IntPtr buffer)
        {
            uint bytes = base.WriteToBuffer(ref buffer);

            bytes += enHelpers.Serialize(ref buffer, newUnits.Length);
            NewUnitData* newUnit = (NewUnitData*) buffer;
            for (int i = 0; i < newUnits.Length; i++)
                *newUnit++ = newUnits[i];
            // The pointer loop does not move buffer, so buffer is advanced past the copied structs
            // here.
            buffer = (IntPtr) newUnit;

            bytes += enHelpers.Serialize(ref buffer, objs.Length);
            ObjectData* obj = (ObjectData*) buffer;
            for (int i = 0; i < objs.Length; i++)
                *obj++ = objs[i];
            buffer = (IntPtr) obj;

            bytes += enHelpers.Serialize(ref buffer, deadObjs.Length);
            ushort* deadObj = (ushort*) buffer;
            for (int i = 0; i < deadObjs.Length; i++)
                *deadObj++ = (ushort) deadObjs[i];
            buffer = (IntPtr) deadObj;

            // Serialize counted only the three lengths, so the raw bytes copied are added here.
            return bytes + (uint)(newUnits.Length * sizeof(NewUnitData) + objs.Length * sizeof(ObjectData) + deadObjs.Length * sizeof(ushort));
        }

        /// <summary>
        /// Reads in the same order WriteToBuffer writes, with count reused for each array.
        /// </summary>
        public override unsafe uint ReadFromBuffer(ref IntPtr buffer)
        {
            int count = 0;
            uint bytes = enHelpers.Deserialize(ref buffer, ref count);
            newUnits = new NewUnitData[count];
            NewUnitData* newUnit = (NewUnitData*) buffer;
            for (int i = 0; i < count; i++)
                newUnits[i] = *newUnit++;
            buffer = (IntPtr) newUnit;

            bytes += enHelpers.Deserialize(ref buffer, ref count);
            objs = new ObjectData[count];
            ObjectData* obj = (ObjectData*) buffer;
            for (int i = 0; i < count; i++)
                objs[i] = *obj++;
            buffer = (IntPtr) obj;

            bytes += enHelpers.Deserialize(ref buffer, ref count);
            deadObjs = new int[count];
            ushort* deadObj = (ushort*) buffer;
            for (int i = 0; i < count; i++)
                deadObjs[i] = *deadObj++;
            buffer = (IntPtr) deadObj;

            return bytes + (uint)(newUnits.Length * sizeof(NewUnitData) + objs.Length * sizeof(ObjectData) + deadObjs.Length * sizeof(ushort));
        }
    }
}

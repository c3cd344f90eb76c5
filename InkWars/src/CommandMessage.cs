/*
 * Wraps one game command, and the frame on which it should run, as a network message. On the wire
 * the message header comes first, then the frame number, then the command's own bytes, which begin
 * with its type tag. On receipt, ReadFromBuffer reads the tag and builds the matching command
 * object, which then reads the rest of its data.
 */
using System;
using X3D;

namespace InkWars
{
    public class CommandMessage : enMessage
    {
        private uint frameToExecute;
        private Command command;

        /// <summary>
        /// Receiving constructor: both fields stay unset until ReadFromBuffer fills them.
        /// </summary>
        public CommandMessage(Player sender) : base((int) MessageType.Command, sender)
        {
        }

        public CommandMessage(uint frameToExecute, Command command) : base((int) MessageType.Command, Player.InteractivePlayer)
        {
            this.frameToExecute = frameToExecute;
            this.command = command;
        }

        public uint FrameToExecute { get { return frameToExecute; } }
        public Command Command { get { return command; } }

        public override uint CalculateSize()
        {
            // The frame number is a uint, but sizeof(int) is the same 4 bytes.
            return base.CalculateSize() + sizeof(int) + command.CalculateSize();
        }

        public override uint WriteToBuffer(ref IntPtr buffer)
        {
            uint bytes = base.WriteToBuffer(ref buffer);

            // Write the payload
            bytes += enHelpers.Serialize(ref buffer, frameToExecute);
            
            // The command writes its type first, so we can create the correct command type
            // when deserializing
            bytes += command.WriteToBuffer(ref buffer);
            return bytes;
        }

        /// <summary>
        /// Reading starts at the payload and does not call the base reader, so the header has
        /// already been consumed by the time this runs.
        /// </summary>
        public override uint ReadFromBuffer(ref IntPtr buffer)
        {
            uint bytes = enHelpers.Deserialize(ref buffer, ref frameToExecute);
           
            int commandType = 0;
            // This reads the type tag that the command wrote first, before its own data.
            bytes += enHelpers.Deserialize(ref buffer, ref commandType);
            switch ((CommandType) commandType)
            {
                case CommandType.Null:
                    command = new Command();
                    break;
                // Rally and Attack share one class, and Move and AttackMove share another. The tag
                // passed in tells the two apart within each pair.
                case CommandType.Rally:
                    command = new RallyCommand(CommandType.Rally);
                    break;
                case CommandType.Attack:
                    command = new RallyCommand(CommandType.Attack);
                    break;
                case CommandType.Move:
                    command = new MoveCommand(CommandType.Move);
                    break;
                case CommandType.AttackMove:
                    command = new MoveCommand(CommandType.AttackMove);
                    break;
                case CommandType.BuildUnit: 
                    command = new BuildUnitCommand();
                    break;
            }
            // This reads the command's remaining fields. The tag is not read again.
            bytes += command.ReadFromBuffer(ref buffer);

            return bytes;
        }
    }
}

/*
 * Carries a runner's step count and writes it into a network packet or reads it back from one.
 */
using Microsoft.Xna.Framework.Net;
using System;

namespace Spacewar
{
    public struct RunnerPosition
    {
        /// <summary>
        /// Shared zero-step value that Empty returns.
        /// </summary>
        private static RunnerPosition empty = new RunnerPosition(0);

        public static RunnerPosition Empty
        {
            get { return empty; }
        }

        public int StepsTaken;

        public RunnerPosition(int iStepsTaken)
        {
            StepsTaken = iStepsTaken;
        }

        public RunnerPosition(PacketReader packetReader)
        {
            if (packetReader == null)
                throw new ArgumentNullException("packetReader");

            StepsTaken = packetReader.ReadInt32();

        }

        public void Serialize(PacketWriter packetWriter)
        {
            if (packetWriter == null)
                throw new ArgumentNullException("packetWriter");

            // Writes the value 1 ahead of StepsTaken, so the packet gets two Int32 values, while
            // the PacketReader constructor reads only one.
            packetWriter.Write(1);
            packetWriter.Write(StepsTaken);
        }
    }
}

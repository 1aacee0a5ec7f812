using System;
using Microsoft.Xna.Framework.Net;

namespace Spacewar
{
	/// <summary>
	/// Helper class used to wrap the extra data which is stored with each
	/// runner as part of the networking code.
	/// </summary>
	public class RunnerData       
	{
        #region Private members

		/// <summary>
		/// Stored as bytes so each value takes exactly one byte in a packet, which keeps indexes
		/// within 0 to 255.
		/// </summary>
		byte runnerColor;
		byte runnerTextureIndex;
        OnlineRunnerInfo onlineRunnerInfo;

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the color of this runner.
		/// </summary>
		public byte RunnerColor
		{
			get { return this.runnerColor; }
			set 
			{
				// Bytes are never negative, so only the upper bound can fail. The check uses the
				// full allCharacterColors list, not only the unlocked one.
				if (value < 0 || value >= Unlockables.allCharacterColors.Count)
				{
					throw new ArgumentOutOfRangeException("value");
				}

				this.runnerColor = value;

                // Each change is copied into the attached OnlineRunnerInfo, so the two stay in
                // step.
                if (this.onlineRunnerInfo != null)
                {
                    this.onlineRunnerInfo.colorIndex = this.runnerColor;
                }
			}
		}

        /// <summary>
        /// Gets or sets the texture of this runner.
        /// </summary>
        public byte RunnerTextureIndex
        {
            get { return this.runnerTextureIndex; }
            set
            {
                if (value < 0 || value >= Unlockables.allCharacters.Count)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.runnerTextureIndex = value;

                if (this.onlineRunnerInfo != null)
                {
                    this.onlineRunnerInfo.textureIndex = this.runnerTextureIndex;
                }
            }
        }

        public OnlineRunnerInfo OnlineRunnerInfo
        {
            get { return this.onlineRunnerInfo; }
            set
            {
                this.onlineRunnerInfo = value;
                // A newly attached info takes on this runner's current colour and texture,
                // replacing any values it held before.
                if (this.onlineRunnerInfo != null)
                {
                    this.onlineRunnerInfo.textureIndex = this.runnerTextureIndex;
                    this.onlineRunnerInfo.colorIndex = this.runnerColor;
                }
            }
        }

		#endregion

        #region Constructor

        /// <summary>
        /// The colour and texture go through their setters first, so the new OnlineRunnerInfo
        /// takes them on, and an index past its list throws.
        /// </summary>
        public RunnerData(int iColorIndex, int iTextureIndex, NetworkGamer iNetworkGamer)
        {
            this.RunnerColor = (byte)iColorIndex;
            this.RunnerTextureIndex = (byte)iTextureIndex;
            this.OnlineRunnerInfo = new OnlineRunnerInfo(iColorIndex, iTextureIndex, iNetworkGamer, true);
        }

        #endregion

        #region Network methods

		public void Deserialize(PacketReader packetReader)
		{		
			if (packetReader == null)
			{
				throw new ArgumentNullException("packetReader");
			}

            // Goes through the setters, so out-of-range bytes throw and valid ones reach the
            // online info. Reads must follow Serialize's order: colour, then texture.
            this.RunnerColor = packetReader.ReadByte();
            this.RunnerTextureIndex = packetReader.ReadByte();
		}

		public void Serialize(PacketWriter packetWriter)
		{		
			if (packetWriter == null)
			{
				throw new ArgumentNullException("packetWriter");
			}

			// The packet layout is two bytes, colour then texture, and Deserialize must read them
			// back in the same order.
			packetWriter.Write(this.RunnerColor);
			packetWriter.Write(this.RunnerTextureIndex);
		}

		#endregion
    }
}

/*
 * Pairs a source and destination address with an awIntelHexCmd; the three-argument constructor and
 * Clone copy the command through its own Clone rather than sharing the caller's object.
 */
using ixsaTra.Global;

namespace ixsaTra.DevCom
{
	class awIntelHexMsg
	{
		private int fSrcAddr;
		public int SrcAddr
		{
			get { return fSrcAddr;}
			set { fSrcAddr = value;}
		}

		private int fDstAddr;
		public int DstAddr
		{
			get { return fDstAddr;}
			set { fDstAddr = value;}
		}

		private awIntelHexCmd fIntelHexCmd;
		public awIntelHexCmd IntelHexCmd
		{
			get { return fIntelHexCmd;}
			set { fIntelHexCmd = value;}
		}

		// ----------------------------------------------------------
		// constructors
		public awIntelHexMsg()
		{
			fSrcAddr = 0;
			fDstAddr = 0;
			fIntelHexCmd = new awIntelHexCmd();
		}

		/// <summary>
		/// Runs the default constructor first, so the fresh command it makes is then replaced by
		/// the clone of cmd.
		/// </summary>
		public awIntelHexMsg(int srcAddr, int dstAddr, awIntelHexCmd cmd) : this()
		{
			fSrcAddr = srcAddr;
			fDstAddr = dstAddr;
			fIntelHexCmd = cmd.Clone();
		}

		// ----------------------------------------------------------
		public awIntelHexMsg Clone()
		{
			awIntelHexMsg msg = new awIntelHexMsg();
			msg.fSrcAddr = this.fSrcAddr;
			msg.fDstAddr = this.fDstAddr;
			msg.fIntelHexCmd = this.fIntelHexCmd.Clone();
			return msg;
		}
	}
}

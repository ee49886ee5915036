// Stand-in for the FMOD low-level API (namespace FMOD): result codes, output type and the core system; no sound.
namespace FMOD
{
	public enum RESULT { OK, ERR_INVALID_HANDLE }

	public enum OUTPUTTYPE { AUTODETECT, UNKNOWN, NOSOUND }

	public struct System
	{
		public RESULT getDSPBufferSize(out uint bufferlength, out int numbuffers)
		{
			bufferlength = 1024;
			numbuffers = 4;
			return RESULT.OK;
		}

		public RESULT getOutput(ref OUTPUTTYPE output)
		{
			output = OUTPUTTYPE.NOSOUND;
			return RESULT.OK;
		}
	}
}

/*
 * On awake, reads the FMOD low-level system's output type, DSP buffer size and buffer count, and
 * writes them as three lines into a UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSceneAudioSettings : AbstractMonoBehaviour
{
	[SerializeField] private Text _text;

	protected override void Awake()
	{
		base.Awake();

		uint bufferLength;
		int nBufferLength;

		FMODUnity.RuntimeManager.LowlevelSystem.getDSPBufferSize(out bufferLength, out nBufferLength);

		FMOD.OUTPUTTYPE outputtype = new FMOD.OUTPUTTYPE();

		FMODUnity.RuntimeManager.LowlevelSystem.getOutput(ref outputtype);

		_text.text = "Output type: " + outputtype.ToString() + "\n";
		_text.text += "Buffer size: " + bufferLength.ToString() + "\n";
		_text.text += "Number of buffers: " + nBufferLength.ToString();
	}
}

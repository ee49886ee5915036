/*
 * One second after Start, listens for a global touch end; the first one unsubscribes and raises
 * OnCompleteEvent once.
 */
namespace Levels.End
{
	public class EndLevelYearPanel : AbstractMonoBehaviour
	{
		public CameraRegion CameraRegion
		{
			get { return GetComponent<ContentNode>().CameraRegion; }
		}
		
		public System.Action OnCompleteEvent;
		
		private bool _isComplete;
		
		protected override void Start()
		{
			base.Start();
			
			TimeDelayedCallback(1f, StartPanel);
		}

		private void StartPanel()
		{
			TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
		}

		private void OnTouchEnd(TouchInfo touch)
		{
			// Unity's == reports a destroyed component as null; the singleton may still call this
			// handler, so it detaches itself.
			if (this == null)
			{
				TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
				return;
			}
			
			if (!_isComplete)
			{
				_isComplete = true;
				TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
				
				if (OnCompleteEvent != null) OnCompleteEvent();
			}
		}
	}
}

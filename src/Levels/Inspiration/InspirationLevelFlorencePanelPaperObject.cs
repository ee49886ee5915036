using System;
using UnityEngine;

namespace Levels.Inspiration
{
    // The paper on Florence's panel: its puzzle starts once the panel has been scrolled to and reports when done
    public class InspirationLevelFlorencePanelPaperObject : AbstractMonoBehaviour
    {
        public event Action OnCompleteEvent;

        [SerializeField]
        private AbstractPuzzle _puzzle;

        protected override void Awake()
        {
            base.Awake();

            _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }

        public void OnNodeScrolledTo()
        {
            _puzzle.StartPuzzle();
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            OnCompleteEvent?.Invoke();
        }
    }
}

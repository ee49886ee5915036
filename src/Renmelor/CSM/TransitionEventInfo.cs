namespace Renmelor.CSM
{
    public struct TransitionEventInfo
    {
        public readonly ContentNode from;
        public readonly ContentNode to;
        /// <summary>
        /// Float value spanning from 0 to 1. Represents the progress of the transition.
        /// </summary>
        public readonly float t;
        public readonly TransitionProperties properties;

        public TransitionEventInfo(ContentNode from, ContentNode to, float t, TransitionProperties transitionProperties)
        {
            this.from = from;
            this.to = to;
            this.t = t;
            this.properties = transitionProperties;
        }
    }
}

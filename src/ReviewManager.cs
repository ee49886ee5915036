/*
 * Only logs a message when a review dialogue is requested.
 */
using Debug = UnityEngine.Debug;

public static class ReviewManager {
    public static void OpenReviewDialogue() {
        Debug.Log($"[ReviewManager] Opening Review Dialogue");
    }
}

namespace Rewired.Integration.UnityUI {

    /// <summary>
    /// Describes the type of pointer event.
    /// </summary>
    public enum PointerEventType {

        /// <summary>
        /// A mouse pointer event.
        /// </summary>
        Mouse = 0,
        /// <summary>
        /// A touch pointer event.
        /// </summary>
        Touch = 1
    }

}

namespace Rewired {

    /// <summary>
    /// This template interface represents "Flight Pedals".
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {

        /// <summary>
        /// The Left Pedal axis.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }

        /// <summary>
        /// The Right Pedal axis.
        /// </summary>
        IControllerTemplateAxis rightPedal { get; }

        /// <summary>
        /// The Slide axis.
        /// </summary>
        IControllerTemplateAxis slide { get; }
    }
}

/*
 * Rewired template contract for flight pedals with left, right and slide axes; because it extends
 * IControllerTemplate, it is also a general controller template.
 */
using UnityEngine;

namespace Rewired
{    
    public interface IFlightPedalsTemplate : IControllerTemplate
  {    
    /// <summary>
    /// The left pedal axis.
    /// </summary>
    IControllerTemplateAxis leftPedal { get; }
      
      /// <summary>
      /// The right pedal axis.
      /// </summary>
      IControllerTemplateAxis rightPedal { get; }

      /// <summary>
      /// The slide axis.
      /// </summary>
      IControllerTemplateAxis slide { get; }
  }    
}

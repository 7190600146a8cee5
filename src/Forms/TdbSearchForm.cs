using System;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Forms
{
	/// <summary>
	/// This class supports the Search Form, a form stored in a TRIP database.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbSearchForm:TdbFormat
	{	
      /// <summary>
      /// Creates a new instance of this class.   
      /// </summary>
      /// <param name="session">The TRIP session used by this instance of the class.</param>
      public TdbSearchForm(TdbSession session):base(session, TdbInterfaceType.PHYSICAL)
      {
      }

      /// <summary>
      /// Creates a new instance of this class.   
      /// </summary>
      /// <param name="session">The TRIP session used by this instance of the class.</param>
      /// <param name="ob">The control object that identifies the form.</param>
      public TdbSearchForm(TdbSession session, TdbControlObject ob) : base (session, ob, TdbInterfaceType.PHYSICAL)
      {
		}
      

      /// <summary>
      /// A search form reports a virtual database, which a report form does not.
      /// </summary>
      internal override bool HasVirtualDb
      {
         get
         {
            return true;
         }
      }
      
      /// <summary>
      /// This type name marks requests for this form as search forms.
      /// </summary>
      internal override string FormType
      {
         get
         {
            return "SFORM";
         }
      }
	}
}

using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Ccl;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Forms
{
   /// <summary>
   /// This class supports the Output Format (report), a form stored in a TRIP database.
   /// </summary>
   [CLSCompliant(true)]
   public class TdbOutputFormat:TdbFormat
   {
      /// <summary>
      /// Creates a new instance of this class.   
      /// </summary>
      /// <param name="session">The TRIP session used by this instance of the class.</param>
      public TdbOutputFormat(TdbSession session):base(session, TdbInterfaceType.PHYSICAL)
      {
      }

      /// <summary>
      /// Creates a new instance of this class.   
      /// </summary>
      /// <param name="session">The TRIP session used by this instance of the class.</param>
      /// <param name="ob">The control object that identifies the form.</param>
      public TdbOutputFormat(TdbSession session, TdbControlObject ob):base(session, ob, TdbInterfaceType.PHYSICAL)
      {
      }
      
      /// <summary>
      /// This method will cause a Request, of type FORM_REQ, to be issued to TRIP for testing the Report (Output Format).
      /// When the response returns, its content will be inserted into the window which is given as a parameter to the method.
      /// </summary>
      /// <param name="window">Window into which the content should be inserted when the response is received.</param>
      /// <exception cref="Obsaria.TdbException">The exception that is thrown if a general TRIP error occurred.</exception>
      public void Test(TdbKernelWindow window)
      {
         // The control object must name a database, since the request carries it as BASE; an empty
         // name is rejected before any request is built.
         string dbName = ControlObject.Database;

         if (dbName.Length == 0)
         {
            throw new TdbException(TdbError.FORM_BAD_CONTROL_OBJECT);
         }

         XmlDocument req = DOMUtils.createRequest(Session, "FORM_REQ");
         XmlElement root = req.DocumentElement;
         root.SetAttribute("BASE", dbName);
         root.SetAttribute("TYPE", "REPORT");
         root.SetAttribute("OP", "TEST");
            
         // Each line of the report definition becomes its own L element, in order, so the server
         // receives the form text line by line.
         foreach(string ln in Content)
         {
            XmlElement el = req.CreateElement("L");
            el.AppendChild(req.CreateTextNode(ln));
            root.AppendChild(el);
         }

         // The window is emptied before the transaction so the test result replaces any earlier
         // output instead of being appended.
         window.Clear();

         // The response is expected as FORM_RES and its content goes into the given window.
         xmlTransaction(req, "FORM_RES", this, window);
      }
      
      /// <summary>
      /// A report form has no virtual database, unlike a search form.
      /// </summary>
      internal override bool HasVirtualDb
      {
         get
         {
            return false;
         }
      }
      
      /// <summary>
      /// This type name tells the server which kind of form the request concerns.
      /// </summary>
      internal override string FormType
      {
         get
         {
            return "REPORT";
         }
      }
   }
}

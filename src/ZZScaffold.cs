namespace TelraNo.Trip.Obsaria.Data { public class TdbRecord : Session.TdbMessageProvider { internal TdbRecord():base(null, Session.TdbInterfaceType.ANY){} } }
namespace TelraNo.Trip.Obsaria.Ccl { public class TdbTermTree {} }

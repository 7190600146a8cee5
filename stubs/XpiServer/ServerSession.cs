// Stand-in for the text-database server (not the real product): the state one client session
// holds on the server.
namespace XpiServer
{
    public partial class ServerSession
    {
        // The logged-in user, null before login and after logout.
        public User User;
        public bool Closed;
    }
}

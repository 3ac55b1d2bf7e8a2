namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Signs the user in; an empty userId registers a new user. The reply gives the user's id
    /// and session.
    /// </summary>
    public class CallLogin : CallBase
    {
        public string userId;
        public string session;

        public CallLogin()
        {
            command = "/User/Login";
        }

        protected override void BeforeSend()
        {
            AddParameter("userId", userId);
        }
    }
}

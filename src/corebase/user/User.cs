using System.Collections.Generic;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>The player's profile on the server; resources["gems"] is the gem balance.</summary>
    public class UserModel
    {
        public Dictionary<string, UserResource> resources = new Dictionary<string, UserResource>
        {
            ["gems"] = new UserResource(),
        };
    }

    public class UserResource
    {
        public int Value { get; set; }
    }

    public class UserController
    {
        [Inject(Id = "localplayer")] private UserModel _userModel;

        /// <summary>0 for a resource the user does not have.</summary>
        public int GetResourceAmount(string resourceId)
        {
            return _userModel.resources.TryGetValue(resourceId, out UserResource resource) ? resource.Value : 0;
        }
    }

    public class UserView
    {
    }
}

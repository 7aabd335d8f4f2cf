/*
 * Three response shapes built from a User. The base holds the id, username and full name, and one
 * subclass adds the role list while the other adds the disabled flag, email and phone number. Each
 * copying constructor chains to the base one, so all three fill the same identity fields. The
 * parameterless constructors leave everything unset.
 */
using System.Collections.Generic;

namespace Models.ItemView
{
    public class UserSearchResponse
    {
        public string Username { get; set; }

        public string Fullname { get; set; }
        public string Id { get; set; }

        public UserSearchResponse()
        {
        }

        public UserSearchResponse(User user)
        {
            this.Id = user.Id;
            this.Fullname = user.FullName;
            this.Username = user.Username;
        }
    }

    public class UserRoleResponse : UserSearchResponse
    {
        public List<string> Roles { get; set; }
        public UserRoleResponse()
        {
        }

        public UserRoleResponse(User user):base(user)
        {
            // Only the list reference is assigned, so the response and the user share one list,
            // and changes to either show in both.
            this.Roles = user.Roles;
        }
    }

    public class UserResponse: UserSearchResponse
    {
        public bool Disable { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public UserResponse()
        {
        }

        public UserResponse(User user): base(user)
        {
            this.Disable = user.Disable;
            this.Email = user.Email;
            this.PhoneNo = user.PhoneNo;
        }
    }
}

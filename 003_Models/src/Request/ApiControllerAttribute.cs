using System;

namespace Models.Request
{
    /// <summary>
    /// Internal marker attribute with no members.
    /// </summary>
    class ApiControllerAttribute : Attribute
    {
    }
}

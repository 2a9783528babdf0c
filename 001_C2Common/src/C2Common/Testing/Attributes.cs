/*
 * Two marker attributes with no members, used only as tags on whatever they are applied to.
 */
using System;

namespace C2Common.Testing
{
    public class UrlClassAttribute : Attribute
    {
        public UrlClassAttribute()
        {
        }
    }

    public class UrlAttribute : Attribute
    {
        public UrlAttribute()
        {
        }
    }
}

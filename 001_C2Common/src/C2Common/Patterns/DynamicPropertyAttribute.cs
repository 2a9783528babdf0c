/*
 * Marker attribute with no members; it only tags what it is applied to.
 */
using System;

namespace C2Common.Patterns
{
    public class DynamicPropertyAttribute : Attribute
    {
        public DynamicPropertyAttribute()
        {
        }
    }
}

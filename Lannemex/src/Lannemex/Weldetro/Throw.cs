using System;

namespace Lannemex.Weldetro
{
    /// <summary>
    /// Argument guards of the agent: each throws when its condition holds.
    /// </summary>
    static class Throw
    {
        public static void If(Func<bool> condition, string message)
        {
            if (condition())
            {
                throw new ArgumentException(message);
            }
        }

        public static void IfNullOrEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(name + " is null or empty.", name);
            }
        }
    }
}

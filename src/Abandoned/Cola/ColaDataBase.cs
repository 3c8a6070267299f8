using System.Collections.Generic;

namespace Abandoned.Cola
{
    /// <summary>
    /// The scene's last saved values, by guid.
    /// </summary>
    public class ColaDataBase
    {
        public readonly Dictionary<string, double> Values = new Dictionary<string, double>();
    }
}

using System.Collections.Generic;
using System.Linq;
using Plugin.Connectivity.Abstractions;

namespace Social
{
    public class NetworkStatus
    {
        /// <summary>
        /// The connection kinds as text, "None" when there is none.
        /// </summary>
        public string GetConnectionType(IEnumerable<ConnectionType> types)
        {
            var list = (types ?? Enumerable.Empty<ConnectionType>()).Distinct().ToList();
            if (list.Count == 0) return "None";
            return string.Join(", ", list);
        }
    }
}

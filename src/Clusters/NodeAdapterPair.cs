/*
 * Holds one node name and adapter name pair, fixed at construction and read-only afterwards.
 */
namespace odct.Clusters
{
    public class NodeAdapterPair
    {
        public string nodeName { get; private set; }
        public string adapterName { get; private set; }

        public NodeAdapterPair(string n, string a)
        {
            nodeName = n;
            adapterName = a;
        }
    }
}

/*
 * Holds a volume name and its owning vserver name, both set once in the constructor.
 */
namespace odct.Clusters
{
    public class VolumeVServerPair
    {
        public string volumeName { get; private set; }
        public string vserverName { get; private set; }

        public VolumeVServerPair(string vol, string vs)
        {
            volumeName = vol;
            vserverName = vs;
        }
    }
}

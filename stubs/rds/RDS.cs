// Stand-in for the rds library (Random Distribution System): weighted loot tables.
using System.Collections.Generic;

namespace rds
{
    public class RDSObject
    {
        public double rdsProbability;
        public bool rdsUnique;
    }

    public class RDSTable
    {
        readonly List<RDSObject> contents = new List<RDSObject>();

        public int rdsCount = 1;

        public void AddEntry(RDSObject entry, double probability, bool unique)
        {
            entry.rdsProbability = probability;
            entry.rdsUnique = unique;
            contents.Add(entry);
        }

        // Each read draws rdsCount weighted picks; a unique entry comes at most once per result.
        public IEnumerable<RDSObject> rdsResult
        {
            get
            {
                List<RDSObject> result = new List<RDSObject>();
                for (int i = 0; i < rdsCount; i++)
                {
                    List<RDSObject> open = contents.FindAll(e => e.rdsProbability > 0 && !(e.rdsUnique && result.Contains(e)));
                    double total = 0;
                    foreach (RDSObject e in open)
                    {
                        total += e.rdsProbability;
                    }
                    if (open.Count == 0)
                    {
                        break;
                    }
                    // Picks come from UnityEngine.Random.value, so Random.InitState makes them
                    // repeat, whereas the rds library draws from its own random source.
                    double hit = UnityEngine.Random.value * total;
                    RDSObject pick = open[open.Count - 1];
                    foreach (RDSObject e in open)
                    {
                        hit -= e.rdsProbability;
                        if (hit < 0)
                        {
                            pick = e;
                            break;
                        }
                    }
                    result.Add(pick);
                }
                return result;
            }
        }
    }
}

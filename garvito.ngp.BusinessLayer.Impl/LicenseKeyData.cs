/*
 * Data model of a parsed license: validity dates, attributes, global restrictions, each node's
 * hardware and restrictions, and weights per hardware type. ComputeLocalWeights spreads the type
 * weights over each node's hardware pieces, so Weights and Nodes must be filled before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class LicenseKeyData
    {
        //Коллекция узлов
        private IEnumerable<NodeData> _nodes = new List<NodeData>();

        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public DateTime IssuedAt;
        public DateTime BeginsAt;
        public DateTime EndsAt;
        public List<IRestriction> GlobalRestrictions = new List<IRestriction>();

        public Dictionary<string, double> Weights = new Dictionary<string, double>();

        public IEnumerable<NodeData> Nodes
        {
            get { return _nodes; }
            set { _nodes = value; }
        }

        public void ComputeLocalWeights()
        {
            foreach (var node in _nodes)
            {
                // Passing the field by ref lets the overload work on each node's own list;
                // NodeData is a class, so the loop variable refers to the stored node.
                ComputeLocalWeights(ref node.Hardware);
            }
        }

        /// <summary>
        /// Divides a total of 1 among the pieces in the list: each type present gets its weight's
        /// share of the sum over present types, split evenly over its pieces. Example: with Weights
        /// {A:2, B:1, C:1} and pieces A, B, B, the sum is 3, A gets 2/1/3 ≈ 0.667 and each B gets
        /// 1/2/3 ≈ 0.167; C is absent and adds nothing to the sum.
        /// </summary>
        public void ComputeLocalWeights(ref List<HardwarePiece> hardware)
        {
            double sum = 0;
            Dictionary<string, int> count = new Dictionary<string, int>();
            // Initialization
            foreach (string key in Weights.Keys)
            {
                count.Add(key, 0);
            }
            // Counting hardware
            hardware.ForEach(h => { if (count.ContainsKey(h.Type)) { count[h.Type]++; } });


            // Computing whole weight
            foreach (string key in Weights.Keys)
            {
                if (count[key] != 0)
                {
                    sum += Weights[key];
                }
            }

            hardware.ForEach(h =>
            {
                // Pieces whose type has no entry in Weights keep their existing Weight.
                if (Weights.ContainsKey(h.Type) && count[h.Type] > 0)
                {
                    h.Weight = Weights[h.Type] / (double)(count[h.Type]) / (double)(sum);
                }
            });
        }

        public static IDictionary<string, List<HardwarePiece>> ExtractHid(LicenseKeyData keyData)
        {
            var hid = new Dictionary<string, List<HardwarePiece>>();
            // Node names become keys, so two nodes with the same name make Add throw; the lists
            // stored are the nodes' own lists.
            keyData.Nodes.ToList().ForEach(n => hid.Add(n.Name, n.Hardware));
            return hid;
        }
    }

    internal class NodeData
    {
        private IEnumerable<IRestriction> _restrictions = new List<IRestriction>();

        public readonly string Name;
        public List<HardwarePiece> Hardware = new List<HardwarePiece>();

        public NodeData(string name)
        {
            Name = name;
        }

        public IEnumerable<IRestriction> Restrictions
        {
            get { return _restrictions; }
            set { _restrictions = value; }
        }
    }
}

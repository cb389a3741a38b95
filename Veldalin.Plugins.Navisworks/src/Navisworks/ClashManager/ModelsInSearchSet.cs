/*
 * Pairs a set of models with an item count; both are fixed by the constructor and stay with the
 * search set they describe.
 */
using Autodesk.Navisworks.Api;

using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        public class ModelsInSearchSet
        {
                public ModelsInSearchSet(HashSet<Model> models, int modelItemCount)
                {
                        Models = models;
                        ModelItemCount = modelItemCount;
                }

                public int ModelItemCount { get; }

                public HashSet<Model> Models { get; private set; }
        }
}

/*
 * Holds characters and, while resolving one, links it to the character that its template names as
 * evolution target, looked up in this same warehouse.
 */
using zaltanix.core.model.character;

namespace zaltanix.corebase
{
    public class CharacterWarehouse : DataWarehouse<Character>
    {
        protected override bool ResolveReferences(Character model)
        {
            var success = true;

            // With evolution_target "c2", if Find("c2") returns null, the result is false but
            // EvolutionTarget is still set to null. A null or empty target skips the lookup and
            // succeeds.
            if(!string.IsNullOrEmpty(model.Template.evolution_target))
            {
                var evolutionTarget = Find(model.Template.evolution_target);
                if (evolutionTarget == null)
                {
                    success = false;
                }
                model.EvolutionTarget = evolutionTarget;
            }

            return success;
        }
    }
}

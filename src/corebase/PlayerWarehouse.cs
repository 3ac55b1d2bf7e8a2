/*
 * Holds players. Resolving a player appends to its OwnedCharacters every character whose id is
 * listed in the player's data, looked up in the injected character warehouse.
 */
using zaltanix.core.model.character;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace zaltanix.corebase
{
    public class PlayerWarehouse : DataWarehouse<Player>
    {
        [Inject]
        public IWarehouse<Character> CharactersWarehouse;

        protected override bool ResolveReferences(Player model)
        {
            bool success = true;

            // A missing id makes the result false without stopping the loop: for ids a, b and c
            // with b unknown, a and c are added and the call returns false.
            for (int i = 0; i < model.Data.ownedCharactersId.Length; i++)
            {
                Character character = CharactersWarehouse.Find(model.Data.ownedCharactersId[i]);
                if (character == null)
                {
                    success = false;
                }
                else
                {
                    model.OwnedCharacters.Add(character);
                }
            }

            return success;
        }
    }
}

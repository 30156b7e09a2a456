/*
 * Console command that reports ability data from the shared OptionManager table. With one argument
 * it prints that ability's ToString text, with none it lists every ability name, and with any
 * other argument count it returns a usage message.
 */
using System;
using System.Collections.Generic;
using XNAGameConsole;


namespace PoniesVsDragons.ConsoleCommands
{
    class GetAbilityCommand : IConsoleCommand
    {
        #region IConsoleCommand Members

        public string Name
        {
            get
            {
                return "getability";
            }
        }

        public string Description
        {
            get
            {
                return "Get Ability properties";
            }
        }

        public string Execute(string[] arguments)
        {
            // Kept as the result only when the argument count is neither 0 nor 1.
            string retval = "Usage: getability \"ability name\"\n" +
                            "getability";
            Dictionary<string, AbilityInfo> abilities = OptionManager.GetInstance().Abilities;

            if (arguments.Length == 1)
            {
                // Strips every double-quote character so a name typed in quotes matches the
                // dictionary key.
                string abilityName = arguments[0].Replace("\"", "");

                if(!abilities.ContainsKey(abilityName)) {
                    return "Unrecognized ability: " + abilityName;
                }

                AbilityInfo ability = abilities[abilityName];
                retval = ability.ToString();
            }
            else if (arguments.Length == 0)
            {
                retval = "List of Abilities:\n";
                foreach(string name in abilities.Keys) {
                    retval += name + "\n";
                }
            }

            return retval;
        }

        #endregion
    }
}

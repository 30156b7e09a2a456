/*
 * Console command that changes one numeric field (cooldown, range or speed) of an ability's entry
 * in OptionManager's ability dictionary. Any argument count other than three, or an unknown field
 * name, returns the usage text. A bad number returns an error and leaves the value untouched.
 */
using System;
using System.Collections.Generic;

namespace PoniesVsDragons.ConsoleCommands
{
	internal class SetAbilityCommand : XNAGameConsole.IConsoleCommand
	{
		#region IConsoleCommand Members

		public string Name
		{
			get { return "setability"; }
		}

		public string Description
		{
			get { return "Set Ability properties"; }
		}

		public string Execute(string[] arguments)
		{
			// Stays as the reply when the argument count is wrong, and when the default case
			// matches an unknown field name.
			string results = "Usage: setability \"ability name\" param value";

			Dictionary<string, AbilityInfo> abilities = OptionManager.GetInstance().Abilities;

			if (arguments.Length == 3) //1 param + value
			{
				// Quote characters are stripped so a quoted multi-word name matches its dictionary
				// key.
				string abilityName = arguments[0].Replace("\"", "");

				if (!abilities.ContainsKey(abilityName))
					return "Unrecognized ability: " + abilityName;

				AbilityInfo ability = abilities[abilityName];

				switch (arguments[1])
				{
					case "cooldown":
						float cooldown = 0f;

						// If parsing fails, the stored value is not changed.
						if (!float.TryParse(arguments[2], out cooldown))
							results = "Invalid float value for cooldown.";
						else
						{
							ability.Cooldown = cooldown;
							results = "Cooldown adjusted to " + cooldown;
						}
						break;

					case "range":
						float range = 0f;

						if (!float.TryParse(arguments[2], out range))
							results = "Invalid float value for range.";
						else
						{
							ability.Range = range;
							results = "Range adjusted to " + range;
						}
						break;

					case "speed":
						float speed = 0f;

						if (!float.TryParse(arguments[2], out speed))
							results = "Invalid float value for speed.";
						else
						{
							ability.Speed = speed;
							results = "Speed adjusted to " + speed;
						}
						break;

					// An unrecognized field name changes nothing and falls through to the usage
					// message.
					default:
						break;
				}
			}

			return results;
		}

		#endregion
	}
}

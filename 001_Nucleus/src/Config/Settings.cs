/*
 * Reads a plain-text config file of named blocks into lists of typed variables, then copies those
 * variables into settings objects by field name. LoadConfig reads the file line by line. A bare
 * line outside braces starts a block whose name is lower-cased, and the name=value lines between {
 * and } become variables whose type CreateConfigVariable guesses. GetSettings<T> depends on
 * LoadConfig having run first. It finds the block case-insensitively and stores in each public
 * field of T the matching variable object itself, not just its value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Nucleus.Config
{
    public class Settings
    {
        /// <summary>
        /// Keys are lower-cased block names, and each list keeps its variables in file order.
        /// </summary>
        private readonly Dictionary<string, List<IConfigVariable>> _configValues = new Dictionary<string, List<IConfigVariable>>();

        public void LoadConfig(string filename)
        {
            var isBlock = false;
            var blockName = string.Empty;

            using (var stream = TitleContainer.OpenStream("Content\\" + filename))
            {
                var streamReader = new StreamReader(stream);
                var numLine = 0;

                while (!streamReader.EndOfStream)
                {
                    // Trimming lets braces and comments be indented. numLine counts every physical
                    // line, including skipped ones, so the corrupt-line message points at the real
                    // line in the file.
                    var line = streamReader.ReadLine().Trim();
                    numLine++;

                    // A comment in the conf
                    if (line.StartsWith("#") || string.IsNullOrEmpty(line))
                        continue;

                    if (line == "{")
                    {
                        isBlock = true;
                        continue;
                    }

                    if (line == "}")
                    {
                        isBlock = false;
                        continue;
                    }

                    // Any non-brace line outside braces is taken as a new block name. A second
                    // block with the same name, in any letter case, throws.
                    if (!isBlock)
                    {
                        blockName = line.ToLower();

                        if (_configValues.ContainsKey(blockName))
                            throw new InvalidOperationException("A config block called " + blockName + " has already been defined.");

                        _configValues.Add(blockName, new List<IConfigVariable>());
                    }
                    else
                    {
                        // A value that itself contains '=' splits into more than two parts and is
                        // rejected. Spaces and semicolons are trimmed from both ends of the value,
                        // so 'Speed = 4;' gives name Speed and value 4.
                        var splitLine = line.Split(new[] { '=' });
                        if (splitLine.Length != 2)
                            throw new InvalidOperationException("The settings file is corrupt on line " + numLine);

                        _configValues[blockName].Add(CreateConfigVariable(splitLine[0].Trim(), splitLine[1].Trim(new[] { ' ', ';' })));
                    }
                }
            }
        }

        public void SaveConfig(string filename)
        {
        }

        private IConfigVariable CreateConfigVariable(string name, string value)
        {
            // The type is guessed in this order: exactly four comma parts make a colour from RGBA
            // integers, a dot makes an invariant-culture float, true or false in any case makes a
            // bool, and anything else must parse as an int or int.Parse throws. A value with
            // commas but not four parts falls through to the later checks.
            if (value.Contains(","))
            {
                var valueSplit = value.Split(new[] { ',' });
                if (valueSplit.Length == 4)
                {
                    return new ColourConfigVar(name, Color.FromNonPremultiplied(int.Parse(valueSplit[0]), int.Parse(valueSplit[1]), int.Parse(valueSplit[2]), int.Parse(valueSplit[3])));
                }
            }

            if (value.Contains(".")) return new FloatConfigVar(name, float.Parse(value, CultureInfo.InvariantCulture));
            else if (value.ToLower() == "true" || value.ToLower() == "false") return new BoolConfigVar(name, bool.Parse(value));
            
            return new IntConfigVar(name, int.Parse(value));
        }

        public T GetSettings<T>(string blockName) where T : new()
        {
            List<IConfigVariable> block;

            if (!_configValues.TryGetValue(blockName.ToLower(), out block))
                throw new IndexOutOfRangeException("There is no configuration block called " + blockName + ".");

            var toReturn = new T();

            foreach (var field in typeof(T).GetFields())
            {
                // Names match case-sensitively, and the first match wins if a name repeats in the
                // block.
                var configVar = block.Where(s => s.Name == field.Name).FirstOrDefault();
                if (configVar == null)
                    throw new InvalidOperationException(string.Format("The block '{0}' doesn't have a setting called '{1}'.", blockName, field.Name ));

                // The field must have the matching config-variable type, such as IntConfigVar for
                // an int value, or SetValue throws.
                field.SetValue(toReturn, configVar);
            }

            return toReturn;
        }
    }
}

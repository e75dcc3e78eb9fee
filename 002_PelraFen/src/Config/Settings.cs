/*
 * Reads a plain-text config file into named blocks of typed variables, then fills settings objects
 * from those blocks by reflection. LoadConfig must run first: it turns each key=value line inside
 * a block into a variable through CreateConfigVariable, which picks the type from the value's
 * text. Each variable is stored under its block name in _configValues. GetSettings then looks a
 * block up and copies the matching variables into the public fields of a new T.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace PelraFen.Config
{
    public class Settings
    {
        /// <summary>
        /// A non-comment line outside braces names the next block, and the lines between '{' and
        /// '}' belong to it; a repeated block name throws.
        /// </summary>
        internal void LoadConfig(string filename)
        {
            bool inBlock = false;
            string currBlock = string.Empty;

            using (var stream = TitleContainer.OpenStream("Content\\" + filename))
            {
                StreamReader sr = new StreamReader(stream);

                int lineNum = 0;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine().Trim();
                    ++lineNum;

                    // Lines are trimmed first, so indented '#' comments and whitespace-only lines
                    // are skipped as well.
                    if (line.StartsWith("#") || string.IsNullOrEmpty(line))
                        continue;

                    if (line == "{")
                    {
                        inBlock = true;
                        continue;
                    }
                    if (line == "}")
                    {
                        inBlock = false;
                        continue;
                    }

                    if (!inBlock)
                    {
                        currBlock = line;

                        if (_configValues.ContainsKey(currBlock))
                            throw new InvalidOperationException("A config block called " + currBlock + " has already been defined.");

                        _configValues.Add(currBlock, new List<IConfigVariable>());
                        continue;
                    }                    

                    // 'Speed = 2.5;' yields the name 'Speed' and the value '2.5' after trimming; a
                    // value that contains '=' gives three tokens and throws.
                    string[] tokens = line.Split('=');

                    if (tokens.Length != 2)
                        throw new InvalidOperationException("The settings file is corrupt on line " + lineNum);

                    _configValues[currBlock].Add(CreateConfigVariable(tokens[0].Trim(), tokens[1].Trim(' ', ';')));
                }
            }
        }

        internal void SaveConfig(string filename)
        {
            
        }

        /// <summary>
        /// The first matching test wins. Exactly four comma-separated parts make a colour, e.g.
        /// '255,128,0,255'. Otherwise a '.' means float (parsed with the invariant culture), 'true'
        /// or 'false' in any case means bool, and anything else must parse as an int.
        /// </summary>
        private IConfigVariable CreateConfigVariable(string name, string value)
        {
            if (value.Contains(","))
            {
                if (value.Split(',').Length == 4)
                {
                    var values = value.Split(',');
                    return new ColourConfigVar(name, Color.FromNonPremultiplied(int.Parse(values[0]), int.Parse(values[1]),
                                            int.Parse(values[2]), int.Parse(values[3])));
                }
            }

            if (value.Contains("."))
            {
                return new FloatConfigVar(name, float.Parse(value, CultureInfo.InvariantCulture));
            }

            if (value.ToLower() == "true" || value.ToLower() == "false")
            {
                return new BoolConfigVar(name, bool.Parse(value));
            }

            return new IntConfigVar(name, int.Parse(value));
        }
        
        /// <summary>
        /// Each public field of T needs a variable of the same name (case-sensitive) or this
        /// throws; if a name repeats in a block, the first one wins. Fields receive the variable
        /// object itself, not its Value, so they must be typed to hold it, e.g. as IntConfigVar.
        /// </summary>
        public T GetSettings<T>(string blockName) where T : new()
        {
            List<IConfigVariable> block;
            if (!_configValues.TryGetValue(blockName, out block))
                throw new IndexOutOfRangeException("There is no configuration block called " + blockName + ".");

            T settingStruct = new T();
            // Boxing once lets every SetValue call update the same object; for a struct T,
            // reflection on settingStruct itself would change only copies.
            object boxedSettings = settingStruct;

            foreach (var field in typeof(T).GetFields())
            {
                IConfigVariable val = block.Where(s => s.Name == field.Name).FirstOrDefault();

                if(val == null)
                    throw new InvalidOperationException(string.Format("The block '{0}' doesn't have a setting called '{1}'.", blockName, field.Name));

                field.SetValue(boxedSettings, val);
            }

            return (T)boxedSettings;
        }

        /// <summary>
        /// Maps each block name to its variables in file order; only LoadConfig fills it.
        /// </summary>
        private readonly Dictionary<string, List<IConfigVariable>> _configValues = new Dictionary<string, List<IConfigVariable>>(); 
    }
}

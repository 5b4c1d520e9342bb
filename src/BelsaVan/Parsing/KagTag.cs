/*
 * Splits the literal of one KAG tag token into a tag name and a name-to-value parameter map, using
 * a three-phase state machine in one pass over its characters. The text up to the first space or
 * tab after a non-empty start is the name. Then name=value pairs follow, and a value ends at
 * whitespace outside quotes and outside a [ ] span. Problems found at the end come back as
 * strings, while a duplicate parameter name goes to the engine's KagSyntaxError handler.
 */
using BelsaVan.Ast.Statements;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BelsaVan.Lexing;

namespace BelsaVan.Parsing
{
    public static class KagTag
    {
        /// <summary>
        /// The phases run from the name to parameter name and value in turn, and never return to
        /// TAG_NAME.
        /// </summary>
        private enum Phase
        {
            TAG_NAME,
            PARAMETER_NAME,
            PARAMETER_VALUE
        }

        /// <summary>
        /// For the literal font size=10 face="A B" the name is font, size gets 10 and face gets A
        /// B. The opening quote is skipped, the space is kept in string mode, and Unquote removes
        /// the stored closing quote.
        /// </summary>
        public static (KagTagStatement kagTagStatement, List<string> errors) ParseKagTagStatement(Token token)
        {
            var kagTag = new KagTagStatement();
            kagTag.Paramaters = new Dictionary<string, string>();
            kagTag.Token = token;
            List<string> errs = new List<string>();

            Phase nowPhase = Phase.TAG_NAME;
            string nextTagName = "";
            string nextParamaterName = "";
            string nextParameter = "";
            // isVariable is set by [ and cleared by ], so a space between them stays in the value
            // instead of ending it.
            bool isVariable = false;
            bool isStringMode = false;

            for (int i = 0; i < kagTag.Token.Literal.Length; i++)
            {
                string c = kagTag.Token.Literal[i].ToString();

                switch (nowPhase)
                {
                    // A space or tab ends the name only after the name has a character, so a
                    // leading space or tab becomes part of the name.
                    case Phase.TAG_NAME:
                        // TAG_NAME
                        if (nextTagName != "")
                        {
                            // TAG_NAME入力済み

                            if (c == "\t" || c == " ")
                            {
                                // パラメーター名入力
                                nextParamaterName = "";
                                nowPhase = Phase.PARAMETER_NAME;
                                continue;
                            }
                        }

                        // タグ部分ここまで来ていたら読み込む
                        nextTagName += c;
                        continue;
                    case Phase.PARAMETER_NAME:
                        // PARAMETER_NAME
                        if (c == "=")
                        {
                            // パラメーター名完了
                            nextParameter = "";
                            nowPhase = Phase.PARAMETER_VALUE;
                            continue;
                        }

                        // Spaces and tabs inside a parameter name are dropped, so a b=1 stores the
                        // name ab.
                        if (c == "\t" || c == " ")
                        {
                            continue;
                        }

                        // パラメータ名を読み込む
                        nextParamaterName += c;
                        continue;
                    case Phase.PARAMETER_VALUE:
                        // PARAMETER_VALUE
                        if (c == "[")
                        {
                            // [ and ] only toggle isVariable and then fall through, so they are
                            // stored like any other character.
                            isVariable = true;
                        }
                        if (c == "]")
                        {
                            isVariable = false;
                        }
                        // \" is kept as it is and neither opens nor closes the quoted part.
                        if (c == "\\" && i + 1 < kagTag.Token.Literal.Length && kagTag.Token.Literal[i + 1] == '"')
                        {
                            nextParameter += "\\\"";
                            i++;
                            continue;
                        }
                        // An opening quote is not stored but a closing one is. Storing the value
                        // drops that closing quote and turns each \" into a quote of the value.
                        if (c == "\"" && !isStringMode)
                        {
                            isStringMode = true;
                        }
                        else if (c == "\"" && isStringMode)
                        {
                            nextParameter += c;
                            isStringMode = false;
                        }
                        else
                        {

                            if (c == "\t" || c == " ")
                            {
                                // Inside quotes a space or tab is stored and skips the
                                // end-of-value check below.
                                if (isStringMode)
                                {
                                    nextParameter += c;
                                    continue;
                                }
                            }

                            // A space right after =, or one inside brackets, is stored rather than
                            // ending the value, so x= 1 stores " 1".
                            if (nextParameter != "" && !isVariable)
                            {

                                if (c == "\t" || c == " ")
                                {
                                    // パラメーター入力完了

                                    try
                                    {
                                        // Dictionary.Add throws on a name already present, which
                                        // lands in the catch.
                                        kagTag.Paramaters.Add(nextParamaterName, Unquote(nextParameter));
                                        nextParamaterName = "";
                                        nextParameter = "";
                                        isStringMode = false;
                                        nowPhase = Phase.PARAMETER_NAME;
                                    }
                                    catch
                                    {
                                        PeltaNia.EngineControler.CurrentToken = kagTag.Token;
                                        PeltaNia.Error.KagSyntaxError();
                                    }
                                    continue;
                                }
                            }
                            nextParameter += c;
                        }
                        continue;
                }
            }

            kagTag.Name = nextTagName;
            // When the last name is empty, as in font =1, the trailing value is dropped without an
            // error.
            if (nextTagName == "")
            {
                errs.Add($"Error:[{token.Source}][line:{token.Line}]KagTagにタグ名が指定されていません");
            }
            else if (nextParamaterName != "")
            {
                // A name without a value, as in font size or font size=, is reported as a wrong
                // parameter count.
                if (nextParameter == "")
                {
                    errs.Add($"Error:[{token.Source}][line:{token.Line}]KagTagのパラメータ数に間違いがあります:{token.Literal}");
                }
                else
                {
                    try
                    {
                        kagTag.Paramaters.Add(nextParamaterName, Unquote(nextParameter));
                    }
                    catch
                    {
                        PeltaNia.EngineControler.CurrentToken = kagTag.Token;
                        PeltaNia.Error.KagSyntaxError();
                    }
                }
            }

            return (kagTag, errs);
        }

        /// <summary>
        /// Drops the closing quote that the value phase stored, and turns each \" into a quote of
        /// the value.
        /// </summary>
        private static string Unquote(string value)
        {
            // The lookbehind keeps a final quote that belongs to \", so an unquoted x\" becomes
            // x". A quoted "a\"b" is stored as a\"b", loses its last quote, and becomes a"b.
            return Regex.Replace(value, "(?<!\\\\)\"$", "").Replace("\\\"", "\"");
        }
    }
}

/*
 * These xUnit tests exercise the BelsaVan script pipeline end to end: PreProcess turns scenario
 * text into script, Lexer splits it into tokens, Parser builds a Root of statements and labels,
 * and Evaluator runs it. Parsing tests call the stages directly. Running tests go through Scene,
 * which writes the script to a temporary Resources folder and loads it. They then read results
 * back as flags or system values from EngineControler's static store. Sources are named
 * "Scenario/t", and that name leads every error prefix the tests check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelsaVan;
using BelsaVan.Ast.Statements;
using BelsaVan.Evaluating;
using BelsaVan.Lexing;
using BelsaVan.Objects;
using BelsaVan.Parsing;
using Xunit;

namespace PeltaNia.Tests
{
    public class BelsaVanTests
    {
        /// <summary>
        /// Scenario text is preprocessed before lexing, so these tests see statements such as
        /// SetMessage tags rather than raw lines. The parser is returned so callers can check its
        /// Errors alongside the Root.
        /// </summary>
        static Parser Parse(string scenario, out BelsaVan.Ast.Root root)
        {
            Parser parser = new Parser(new Lexer(PreProcess.Parse(scenario), "Scenario/t"));
            root = parser.ParseProgram(new Builtins(), new KagTags());
            return parser;
        }

        [Fact]
        public void PreProcessTurnsScenarioIntoScript()
        {
            // A single "*" label gains a second asterisk, "@cm" becomes "[cm]", and a line comment
            // is cut but leaves its preceding space. The two text lines join with [r] into one
            // SetMessage, followed by an empty line.
            string script = PreProcess.Parse("*start\n@cm\nlet a = 1; // note\nあいう\nえお\nlet b = 2;");
            Assert.Equal("**start\n[cm]\nlet a = 1; \n[SetMessage message=\"あいう[r]えお\"]\n\nlet b = 2;\n", script);
            // The speaker is split off at the first full-width colon only, so the later colon
            // stays in the message. Inner quotes are escaped, and CRLF and lone CR both end a
            // line.
            script = PreProcess.Parse("ミナ：「\"や\"：あ」\r\nえお\r");
            Assert.Equal("[SetMessage speaker=ミナ message=\"「\\\"や\\\"：あ」[r]えお\"]\n\n", script);
        }

        [Fact]
        public void SpeakerLineGivesSpeakerAndMessage()
        {
            Parse("ミナ：こんにちは\n", out BelsaVan.Ast.Root root);
            KagTagStatement tag = Assert.IsType<KagTagStatement>(Assert.Single(root.Statements));
            Assert.Equal("SetMessage", tag.Name);
            Assert.Equal("ミナ", tag.Paramaters["speaker"]);
            Assert.Equal("こんにちは", tag.Paramaters["message"]);
            // Quotes in a speaker's message survive parsing unchanged rather than closing the
            // parameter early.
            Parse("ミナ：\"やあ\" と\" 言った\"\n", out root);
            Assert.Equal("\"やあ\" と\" 言った\"", ((KagTagStatement)root.Statements[0]).Paramaters["message"]);
        }

        [Fact]
        public void LexerSplitsTagsLabelsOperatorsAndLines()
        {
            // A KAGTAG literal runs to its matching bracket, skipping a "]" inside quotes and a
            // nested "[...]". "s.vol" is one identifier, "#" is ILLEGAL, and an unclosed "[open"
            // still yields a tag. The Line value on each token rises at each newline.
            Lexer lexer = new Lexer("[m t=\"a]b\" v=[f.x]]**top * == != = !\ns.vol \"st r\" 12 # fn [open", "src");
            List<string> tokens = new List<string>();
            for (Token token = lexer.NextToken(); token.Type != TokenType.EOF; token = lexer.NextToken())
            {
                tokens.Add($"{token.Type}:{token.Literal}@{token.Line}");
            }
            Assert.Equal("KAGTAG:m t=\"a]b\" v=[f.x]@1 LABEL:**@1 IDENT:top@1 ASTERISK:*@1 EQ:==@1 NOT_EQ:!=@1 ASSIGN:=@1 BANG:!@1 "
                + "IDENT:s.vol@2 STRING:st r@2 INT:12@2 ILLEGAL:#@2 FUNCTION:fn@2 KAGTAG:open@2", string.Join(" ", tokens));
            // Past the end the lexer keeps returning EOF, and Line stays at the last line.
            Assert.Equal(TokenType.EOF, lexer.NextToken().Type);
            Assert.Equal(2, lexer.Line);
        }

        [Fact]
        public void LabelGetsItsStatementIndex()
        {
            Parse("let a = 1;\n*here\nlet b = 2;", out BelsaVan.Ast.Root root);
            Assert.Equal(1, root.Labels["here"].Position);
            // The label's Position is its index among statements, and the same object is reachable
            // from both Labels and Statements.
            Assert.Same(root.Labels["here"], root.Statements[1]);
        }

        [Fact]
        public void ParseErrorHasSourceAndLine()
        {
            Parser parser = Parse("let a = 1;\nlet = 2;", out _);
            Assert.StartsWith("[Scenario/t][line:2]", parser.Errors[0]);
        }

        [Fact]
        public void KagTagHasNameParametersAndReportsParameterWithoutValue()
        {
            (KagTagStatement tag, List<string> errors) = KagTag.ParseKagTagStatement(new Token(TokenType.KAGTAG, "image storage=bg x=\"1 2\" y", "src", 3));
            Assert.Equal("image", tag.Name);
            Assert.Equal("bg", tag.Paramaters["storage"]);
            Assert.Equal("1 2", tag.Paramaters["x"]);
            // The trailing "y" has no value and yields exactly one error, tagged with the token's
            // source and line.
            Assert.Contains("[src][line:3]", errors.Single());

            // A repeated key goes to Console.Error rather than to the returned list, so the writer
            // is swapped to capture it and then restored.
            StringWriter logged = new StringWriter();
            TextWriter console = Console.Error;
            Console.SetError(logged);
            KagTag.ParseKagTagStatement(new Token(TokenType.KAGTAG, "image x=1 x=2", "src", 4));
            Console.SetError(console);
            Assert.Contains("[src][line:4]", logged.ToString());
        }

        [Fact]
        public void ExpressionsComputeAndStoreFlags()
        {
            // Trace: 2 + 3 * 4 = 14, then 14 - 10 / 3 = 14 - 3 = 11 with integer division. This
            // gives rs "x11", rc (11 < 20) == true → true, rn !(11 > 20) → true, rm -11 and re 11
            // != 11 → false.
            IObject end = Scene.Run("let ra = 2 + 3 * 4;\nra = ra - 10 / 3;\n(ra);\nlet rs = \"x\" + ra;\n"
                + "let rc = ra < 20 == true;\nlet rn = !(ra > 20);\nlet rm = -ra;\nlet re = ra != 11;");
            Assert.IsType<Eof>(end);
            Assert.Equal(new[] { "11", "x11", "true", "true", "-11", "false" }, new[] { "ra", "rs", "rc", "rn", "rm", "re" }.Select(Scene.Flag));
        }

        [Fact]
        public void IfRunsOnlyTheChosenBranchBeforeTheNextStatement()
        {
            // Only the rv == 2 branch runs, so rb is "two" when the next statement reads it. A
            // block can also reassign a flag it just declared.
            Scene.Run("let rv = 2;\nif (rv == 1) { let rb = \"one\"; } else if (rv == 2) { let rb = \"two\"; } else { let rb = \"other\"; }\n"
                + "let after = rb + \"!\";\nif (after == \"two!\") { let last = 1; last = last + 1; }");
            Assert.Equal("two!", Scene.Flag("after"));
            Assert.Equal("2", Scene.Flag("last"));
        }

        [Fact]
        public void ReturnHandsItsValueOutOfExecution()
        {
            // Execution stops at return with its value 2, so the statement after it never sets its
            // flag.
            IObject result = Scene.Run("let q = 1;\nreturn q + 1;\nlet never = 1;");
            Assert.Equal("2", result.Inspect());
            Assert.Null(Scene.Flag("never"));
        }

        [Fact]
        public void UnknownIdentifierGivesErrorWithSourceAndLine()
        {
            IObject result = Scene.Run("let u = 1;\nlet w = nothing;");
            Assert.StartsWith("[Scenario/t][line:2]", Assert.IsType<ErrorObject>(result).Inspect());
        }

        [Fact]
        public void LoadScriptStartsAtLabelAndFailsOnMissingFile()
        {
            Evaluator evaluator = Scene.Load("let skipped = 1;\n*second\nlet reached = 2;", "second");
            evaluator.Execution();
            Assert.Null(Scene.Flag("skipped"));
            Assert.Equal("2", Scene.Flag("reached"));
            int index = evaluator.Core.Infomation.ScriptInfo.Index;
            // Loading with true nests the new script: the current Index is pushed onto ScriptNest
            // and the new script starts at 0.
            Assert.True(evaluator.LoadScript(PeltaNia.DirectoryInfo.GetSEInfo("t"), true));
            Assert.Equal(index, evaluator.Core.Infomation.ScriptInfo.ScriptNest[0].Index);
            Assert.Equal(0, evaluator.Core.Infomation.ScriptInfo.Index);
            Assert.False(evaluator.LoadScript(PeltaNia.DirectoryInfo.GetSEInfo("missing")));
        }

        [Fact]
        public void NamesStartingSDotAreSystemValues()
        {
            // "s.vol" goes to system values while plain "vol" and "s" are flags, so sr = s + s.vol
            // = 1 + 3 = 4.
            Scene.Run("let s.vol = 3;\nlet vol = 4;\nlet s = 1;\nlet sr = s + s.vol;");
            Assert.Equal("3", EngineControler.GetSystemValue("vol").Item1.Inspect());
            Assert.Equal("4", Scene.Flag("vol"));
            Assert.Equal("4", Scene.Flag("sr"));
        }

        [Fact]
        public void FunctionBodyRunsWithParametersAsFlags()
        {
            // The body's let writes fr = 4 * 2 = 8 as a flag that outlives the call, so fa = 9.
            // Calling the integer nf gives the not-a-function ErrorObject.
            Scene.Run("let twice = fn(v) { let fr = v * 2; };\ntwice(4);\nlet fa = fr + 1;");
            Assert.Equal("9", Scene.Flag("fa"));
            IObject result = Scene.Run("let nf = 1;\nnf(2);");
            Assert.Contains("function ではありません", Assert.IsType<ErrorObject>(result).Inspect());
        }
    }
}

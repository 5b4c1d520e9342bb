/*
 * Node interfaces the syntax tree is built from, and Root, the parsed script. IStatement and
 * IExpression add no members and only split nodes into two kinds. A new Root starts with an empty
 * statement list and an empty label map.
 */
using System.Collections.Generic;
using BelsaVan.Ast.Statements;
using BelsaVan.Lexing;

namespace BelsaVan.Ast
{
	public interface INode
	{
		Token Token { get; set; }
		// トークンのリテラル
		string TokenLiteral();
		// ノードをスクリプトの文に戻す
		string ToCode();
	}

	public interface IStatement : INode
	{
	}

	public interface IExpression : INode
	{
	}

	/// <summary>
	/// スクリプト全体の構文木 Labelsはラベル名から文の位置を引く
	/// </summary>
	public class Root
	{
		public List<IStatement> Statements { get; set; } = new List<IStatement>();
		public Dictionary<string, LabelStatement> Labels { get; set; } = new Dictionary<string, LabelStatement>();
	}
}

/*
 * Members rank in declaration order, from LOWEST as 0 to CALL as 7.
 */
namespace BelsaVan.Parsing
{
    // 演算子の優先順位 後ろほど強く結びつく
    public enum Precedence
    {
        LOWEST,
        ASSIGN,
        EQUALS,
        LESSGREATER,
        SUM,
        PRODUCT,
        PREFIX,
        CALL
    }
}

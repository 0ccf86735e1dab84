/*
 * Checks the Forth interpreter through ExecString, which runs one line and returns the value left
 * on top of its stack as a string, or null when the stack is empty. Every case except the last
 * builds its own interpreter. The last runs two lines on one instance, to show that a RET inside a
 * definition leaves nothing behind that changes the next line.
 */
using Xunit;

public class ForthTests
{
    /// <summary>
    /// A new interpreter per line, so no definition or variable from one case reaches another.
    /// </summary>
    static string Run(string line)
    {
        return new Forth().ExecString(line);
    }

    [Fact]
    public void ALineWithADefinitionALoopAConditionAndACommentGivesItsValue()
    {
        // SUM leaves 10 and the parenthesised comment is skipped. DUP 10 = then gives 1, so IF
        // adds 1, giving 11.
        Assert.Equal("11", Run(": SUM 0 1 5 1 FOR I + NEXT ; ( 1+2+3+4 ) SUM DUP 10 = IF 1 + ELSE 0 THEN"));
    }

    [Theory]
    [InlineData("3 DUP +", "6")]
    [InlineData("1 2 2DUP + + +", "6")]
    [InlineData("1 2 SWAP -", "1")]
    [InlineData("1 2 DROP", "1")]
    [InlineData("7 -1", "-1")]
    [InlineData("1 NOT", "0")]
    [InlineData("NOT", "1")]
    [InlineData("PushNEXT DUP", "DUP")]
    [InlineData("hello", "hello")]
    [InlineData("\"hi there\"", "\"hi there\"")]
    [InlineData("", null)]
    public void StackAndArithmetic(string line, string value)
    {
        // Only the top value comes back (7 -1 gives -1). An unknown word or a quoted string is
        // expected back as written, and NOT on an empty stack gives 1.
        Assert.Equal(value, Run(line));
    }

    [Theory]
    [InlineData("1 IF 5 ELSE 6 THEN", "5")]
    [InlineData("0 IF 5 ELSE 6 THEN", "6")]
    [InlineData("IF 5 ELSE 6 THEN", "6")]
    [InlineData("-1 IF 5 THEN", null)]
    [InlineData("0 IFNOT 5 ELSE 6 THEN", "5")]
    [InlineData("1 IFNOT 5 ELSE 6 THEN", "6")]
    [InlineData("2 2 IFEQ 5 ELSE 6 THEN", "5")]
    [InlineData("2 3 IFEQ 5 ELSE 6 THEN", "6")]
    [InlineData("IFEQ 5 ELSE 6 THEN", "5")]
    [InlineData("2 3 IFNEQ 5 ELSE 6 THEN", "5")]
    [InlineData("2 2 IFNEQ 5 ELSE 6 THEN", "6")]
    [InlineData("5 3 IFGR 5 ELSE 6 THEN", "5")]
    [InlineData("3 3 IFGR 5 ELSE 6 THEN", "6")]
    [InlineData("3 3 IFLR 5 ELSE 6 THEN", "5")]
    [InlineData("2 3 IFLR 5 ELSE 6 THEN", "6")]
    public void Conditions(string line, string value)
    {
        // A missing condition counts as false for IF but as equal for IFEQ, and -1 counts as
        // false. A false IF with no ELSE leaves the stack empty, hence null.
        Assert.Equal(value, Run(line));
    }

    [Theory]
    [InlineData("2 2 =", "1")]
    [InlineData("2 3 =", "0")]
    [InlineData("2 3 <>", "1")]
    [InlineData("3 2 >", "1")]
    [InlineData("2 3 <", "1")]
    [InlineData("3 3 <=", "1")]
    [InlineData("2 3 >=", "0")]
    public void Comparisons(string line, string value)
    {
        // Each comparison pushes 1 for true and 0 for false.
        Assert.Equal(value, Run(line));
    }

    [Theory]
    [InlineData("0 BEGIN 1 + DUP 3 >= UNTIL", "3")]
    [InlineData("0 2 7 1 FOR I + NEXT", "9")]
    [InlineData("0 2 6 1 FOR I + NEXT", "9")]
    [InlineData("0 1 3 1 FOR 0 BEGIN 1 + DUP 2 >= UNTIL + NEXT", "4")]
    [InlineData("2 CASE 1 OF 10 ENDOF 2 OF 20 ENDOF ENDCASE", "20")]
    [InlineData("7 3 CASE 1 OF 10 ENDOF ENDCASE", "7")]
    [InlineData("START a b c 2 SWITCH", "b")]
    [InlineData("\"a\" \"b\" CONCAT", "ab")]
    [InlineData("5 x ! x ?", "5")]
    [InlineData("1 x ! 2 x +! x ?", "3")]
    [InlineData(": DOUBLE DUP + ; 3 DOUBLE", "6")]
    [InlineData("1 RET 2", "1")]
    [InlineData("1 ( one ) 2 +", "3")]
    public void LoopsCasesStringsVariablesDefinitionsAndComments(string line, string value)
    {
        // RET ends the line, so 2 is never pushed. SWITCH with 2 picks the second word after
        // START.
        Assert.Equal(value, Run(line));
    }

    [Fact]
    public void RetInADefinedWordReturnsToItsCallerAndLeavesNoFrameBehind()
    {
        // The same interpreter runs both lines, so 100 shows that W's RET left no frame that would
        // stop or change the next line.
        Forth forth = new Forth();
        Assert.Equal("7", forth.ExecString(": W 1 RET 2 ; W 7"));
        Assert.Equal("100", forth.ExecString("100"));
    }
}

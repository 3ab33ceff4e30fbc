/*
 * The Bau Cua table's manager. The table is the Xoc Dia one (XocdiaUIController) with dice under
 * the dish, and a round ends the same way (XOCDIAGameManager). CasinoGameManager tests for this
 * type to show the round's lucky pot while bets close and when the dish opens.
 */
public class BAUCUAGameManager : XOCDIAGameManager
{
}

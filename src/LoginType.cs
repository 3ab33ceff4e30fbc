/// <summary>
/// Login methods with explicit codes 1 to 5, including register and quick login.
/// </summary>
public enum LoginType
{
    USER_PASS = 1,
    FACEBOOK = 2,
    REGISTER = 3,
    FORGET_PASS = 4,
    QUICK_LOGIN = 5
}

/*
 * Login modes: Login is 1 and ChangePwd is 2.
 */
namespace SOLDETRO;
public enum loginType
{
    Login=1,
	ChangePwd
}

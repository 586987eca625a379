/*
 * Declares two enums, each with a single member.
 */
namespace ClientInterfaces
{
	public enum ZMEdition { ZMEnterprise }
	public enum OEMCard { None }
}

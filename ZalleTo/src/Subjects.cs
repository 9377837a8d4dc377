/*
 * Subject areas numbered 1 to 11 from BasicMath; zero means not set.
 */
namespace ZalleTo
{
    public enum Subjects
	{
		NotSet = 0,
		BasicMath,
		PreAlgebra,
		Algebra,
		Trigonometry,
		Precalculus,
		Calculus,
		Statistics,
		Geometry,
		FiniteMath,
		LinearAlgebra,
		Chemistry
	}
}

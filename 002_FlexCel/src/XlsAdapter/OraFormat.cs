/*
 * CreateProfile builds a new OraFormat whose TypeParameters array holds SafeGet of each element,
 * in the same order.
 */
namespace FlexCel.XlsAdapter;

internal class OraFormat
{
	internal PosterizePixel[] TypeParameters;

	internal OraFormat CreateProfile()
	{
		OraFormat result = new OraFormat();
		// A null array gives a result whose TypeParameters is also null.
		if (TypeParameters == null) 
			return result;

		result.TypeParameters = new PosterizePixel[TypeParameters.Length];

		for (int i = 0; i < TypeParameters.Length; i++)
		{
			result.TypeParameters[i] = TypeParameters[i].SafeGet();
		}
		return result;
	}
}

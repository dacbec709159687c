/// <summary>
/// Carries one duel: its questions and both players' answers in parallel arrays, plus
/// numero_pregunta_duelo, the index of the question currently shown. CDatosApp.parseaDuelo fills it
/// with six slots.
/// </summary>
public class CDuelo
{
	public int id;
	public CPregunta[] preguntas;
	public float[] respuestasTu;
	public float[] respuestasOtro;
    public int[] opciones;
	public int numero_pregunta_duelo;

    public CDuelo()
    {
    }
    
    public CDuelo(int idd, CPregunta[] Fp, float[] FrespTu, float[] FrespOtro, int[] Fopciones)
    {
        id = idd;
        preguntas = Fp;
        respuestasTu = FrespTu;
        respuestasOtro = FrespOtro;
        opciones = Fopciones;
    }
}

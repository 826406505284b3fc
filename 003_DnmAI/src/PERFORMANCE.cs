/*
 * Declares a constant-data row of 26 fields: 15 strings, 6 ints including n_ID, and 5 float
 * scaling fields.
 */
using Galnevia.Common;

public class PERFORMANCE : ConstDataRow<PERFORMANCE>
{
    public int n_ID;
    public int n_TYPE;
    public string s_CASTLOOP;
    public string s_CASTLOOP_fx;
    /// <summary>
    /// Each scaling float sits directly after a string: s_CASTLOOP_fx, s_CASTOUT_FX, s_HIT,
    /// s_2NDHIT_FX and s_CONTINUOUS.
    /// </summary>
    public float f_CASTLOOP_SCALING;
    public string s_TARGET_CASTLOOP;
    /// <summary>
    /// This n_HIT is an int, while s_HIT further down is a separate string field.
    /// </summary>
    public int n_HIT;
    public int n_CAMERA_SHAKE;
    public string s_CASTOUT;
    public string s_CASTOUT_FX;
    public float f_CASTOUT_SCALING;
    public string s_TARGET_CASTOUT;
    public string s_CASTOUT_AUDIO;
    public string s_SWOOSH_NAME; 
    public int n_PROJECTILE_PATH;
    public string s_PROJECTILE;
    public int n_PROJECTILE_SPEED;
    public string s_HIT;
    public float f_HIT_SCALING;
    public string s_2NDHIT_FX;
    public float f_2NDHIT_SCALING;
    public string s_SHDER_COLOR;
    public string s_HIT_AUDIO;
    public string s_CONTINUOUS;
    public float f_CONTINUOUS_SCALING;
    public string s_STATUS_FX;
}

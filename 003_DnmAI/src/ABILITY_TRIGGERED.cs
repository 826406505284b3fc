/*
 * One row of constant table data, a ConstDataRow of its own type holding only integer fields.
 */
using Galnevia.Common;

public class ABILITY_TRIGGERED : ConstDataRow<ABILITY_TRIGGERED>
{
	public int n_ID;
	public int n_EVENT_TRIGGER;
	public int n_JOB_TRIGGER;
	public int n_MAGICAREA_TRIGGER;
	public int n_SCHOOL_TRIGGER;
	public int n_SKILLTYPE_TRIGGER;
	public int n_PROBABILITY;
	public int n_SKILL_TRIGGERED;
}

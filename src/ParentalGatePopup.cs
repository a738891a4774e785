/*
 * Base for parental gate popups that quiz the user on a digit. Derived classes implement Submit
 * and OnError. They use the helpers here to draw a digit, turn it into its word and compare
 * answers.
 */
using System;
using UnityEngine;

public abstract class ParentalGatePopup : AbstractPopup
{
	protected ParentalGatePopup () {}

    protected abstract void Submit();

	public abstract void OnError(String errorMessage);
    public const int minNumber = 0;
    public const int maxNumber = 9;
    public const String one = "uno";
    public const String two = "dos";
    public const String tree = "tres";
    public const String four = "cuatro";
    public const String five = "cinco";
    public const String six = "seis";
    public const String seven = "siete";
    public const String eight = "ocho";
    public const String nine = "nueve";
    public const String zero = "cero";
    public const String back = "X";
    
    protected int GetRandomNumber()
    {
        // The integer overload of Random.Range excludes its upper bound, hence the + 1: results
        // run from 0 to 9 inclusive.
        return UnityEngine.Random.Range (minNumber, maxNumber + 1);
    }

    protected String GetWord(int number)
    {
         // Any value outside 0 to 9 falls back to the word for zero.
         switch (number)
        {
            case 0:
                return zero;
            case 1:
                return one;
            case 2:
                return two;
            case 3:
                return tree;
            case 4:
                return four;
            case 5: 
                return five;
            case 6: 
                return six;
            case 7:
                return seven;
            case 8:
                return eight;
            case 9:
                return nine;
            default:
                return zero;
        }
    }

    protected bool IsValidNumber(String expected, String entered)
    {
        // string.Equals is ordinal and case-sensitive, so the entry must match exactly. A null
        // expected value throws.
        return expected.Equals(entered);
    }

}

using System;
using System.Windows.Forms;

namespace Quatevia.Pmsi.Commun
{
  /// <summary>
  /// Suivi du traitement : messages à l'utilisateur
  /// </summary>
  public static class Suivi
  {
    public static void Renseigne(string message)
    {
      Console.WriteLine(message);
    }

    public static void Renseigne(string message, Cursor curseur)
    {
      // The cursor is changed before the message is written and is not restored here.
      Cursor.Current = curseur;
      Renseigne(message);
    }
  }
}

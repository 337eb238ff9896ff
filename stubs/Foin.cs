// Stand-in de la FOIN de l'ATIH (Fonction d'Occultation des Informations Nominatives), dont la clé
// et l'algorithme ne sont pas publics : ici le SHA-1 du texte.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Atih
{
  /// <summary>
  /// Module d'occultation (stand-in)
  /// </summary>
  public class Foin
  {
    public string Occulter(string texte)
    {
      using (SHA1 sha = SHA1.Create())
      {
        return BitConverter.ToString(sha.ComputeHash(Encoding.ASCII.GetBytes(texte))).Replace("-", "").Substring(0, 17);
      }
    }
  }
}

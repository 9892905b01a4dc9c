/*
 * Screens each line of a user's invoice file before the full control, keeping accepted records in
 * a work file and logging rejected ones. Each line is typed by its first character. Lines of 59
 * characters pass as headers, while short lines and unknown types are logged. Typed records are
 * renumbered and checked against the expected length. ControlPrel2008 handles the current layout,
 * and ControlPrel the older one, which also trims fields in C and M records. MajParam must run
 * first to set the generated and log names, sFicUtil must point at the input, and callers then
 * read bTtOk to decide whether to go on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

using commun;
using commun.facture;

namespace traitement
{
    /// <summary>
    /// Classe tu type "controle preliminaire" permettant un conditionement de chaque lignes du fichier de rtansmission utilisateur
    /// dans un fichier calqué sur le modèle RSF
    /// </summary>
    public class OTtPrel
    {
        #region Declaration des variables
        private string FicLog;      //chemin+nom court vers fichier journal ..... dossier Logs
        private string FicGen;      //chemin+nom court vers fichier intermediaire .... dossier work
        private string FicUtil;     //chemin+nom court vers fichier fourni par l'utilisateur
        /// <summary>
        /// True when at least one line was not counted as an error; set at the end of each control.
        /// </summary>
        private bool TtOk;
        #endregion

        #region Constructeur par défaut
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public OTtPrel()
        {
        }
        #endregion

        #region accesseurs
        /// <summary>
        /// Propriété en Get/Set permettant de récupèrer/affecter le fichier journal du premier contrôle
        /// </summary>
        public string sFicLog
        {
            get { return FicLog; }
            // The setter wraps the value, so for stem s the getter returns \s.rsf.log.txt;
            // assigning the getter's value back would wrap it twice.
            set { FicLog = @"\" + value + ".rsf.log.txt"; }
        }
        /// <summary>
        /// Propriété en Get/Set permettant de récupèrer/affecter le fichier générateur du premier contrôle
        /// </summary>
        public string sFicGen
        {
            get { return FicGen; }
            // For stem s this becomes \s.rsf.txt, ready to be appended to a folder path.
            set { FicGen = @"\" + value + ".rsf.txt"; }
        }
        /// <summary>
        /// Propriété en Get/Set permettant de récupèrer/affecter le fichier utilisateur du premier contrôle
        /// </summary>
        public string sFicUtil
        {
            get { return FicUtil; }
            set { FicUtil = value; }
        }
        /// <summary>
        /// Propriété en Get/Set indiquant si au moins une ligne du fichier est correcte
        /// </summary>
        public bool bTtOk
        {
            get { return TtOk; }
            set { TtOk = value; }
        }
        #endregion
        #region methodes publiques

        /// <summary>
        /// Procedure métier permettant d'affecter le param du fichier fourni par l'utilisateur
        /// </summary>
        /// <param name="sParametres">chaine de caractère :Param=>nomfichier</param>
        public void MajParam(string sParametres)
        {
            // Both names are derived from one stem, the same one given to the other helpers.
            sFicGen = sParametres;
            sFicLog = sParametres;
        }
        /// <summary>
        /// Methode métier permettant de créer pour chaque enregistrement d'un fichier un controle de leur taille et de leur structure
        /// </summary>
        /// <param name="sDir">chemin du dossier utile: WORK LOGS RSF</param>
        public void ControlPrel2008(string sDir)
        {
            ORSFType2008 OdTypRSF = new ORSFType2008();

            StreamReader fUtil = new StreamReader(sFicUtil, Encoding.Default);       //Flux de lecture du fichier de l'utilisateur
            // For stem s the accepted records go to sDir\wks\s.rsf.txt and the log to
            // sDir\log\s.rsf.log.txt. The three streams open before the try block, so an open
            // failure is not wrapped.
            StreamWriter fWks = new StreamWriter(sDir + @"\wks" + sFicGen, false, Encoding.Default);       //Flux d'écriture fichier temporaire valide pour RSF
            StreamWriter fLog = new StreamWriter(sDir + @"\log" + sFicLog, false, Encoding.Default);       //Flux d'écriture log de controle pour RSF

            StringBuilder sbRSFParam = new StringBuilder(255);       //String pour la reconstitution des lignes  pour validation RSF
            // The empty string padded to 59 spaces gives the blank header used when the file has
            // none.
            string sLigIso = string.Empty;
            string sLigne;
            int iLigne = 0;
            int iErr = 0;
            // Number of A records seen so far; it numbers each A and is copied into the B, C and M
            // records that follow it.
            int iCptEnr = 0;
            bool IsEntete = false;

            try
            {
                #region controle de chaque ligne du fichier de l'utilisateur

                while ((sLigne = fUtil.ReadLine()) != null)
                {
                    // Every line read is counted, blank ones included, but only rejected lines
                    // raise iErr.
                    iLigne++;
                    if (sLigne.Trim() != String.Empty)
                    {
                        // Lines of 39 characters or fewer are rejected before typing, since the
                        // renumbering below reads past index 39 on A records and past 37 on the
                        // others.
                        if (sLigne.Length > 39)
                        {
                            // Typage gets the first character; sFmt and iLong are read from the
                            // type object afterwards.
                            OdTypRSF.Typage(sLigne.Substring(0, 1));

                            // Any 59-character line is taken as a header and written unchanged,
                            // without type or length checks.
                            if (sLigne.Length == ORSF.ENTETE)
                            {
                                //écrit l'entete dans fichier wks
                                fWks.WriteLine(sLigne);
                                IsEntete = true;
                            }
                            else
                            {
                                if (!IsEntete) //Ecriture de l'entete s'il n'en possède pas
                                {
                                    // A blank 59-space header is written once before the first
                                    // data line when the file did not start with one.
                                    fWks.WriteLine(sLigIso.PadLeft(ORSF.ENTETE, ' '));
                                    IsEntete = true;
                                }
                                if (OdTypRSF.sFmt == "A")
                                {
                                    // Characters 30 to 38 are replaced by the counter on nine
                                    // digits, keeping the length: the third A record gets
                                    // 000000003. This happens before the length check, so a
                                    // rejected A still uses up a number.
                                    iCptEnr++;
                                    sbRSFParam.Append(sLigne.Substring(0, OFmtRSF_A2008.POS_NUM_ENTREE));
                                    sbRSFParam.Append(iCptEnr.ToString("000000000"));
                                    sbRSFParam.Append(sLigne.Substring(OFmtRSF_A2008.POS_NUM_ENTREE + OFmtRSF_A_MCO2008.LG_NUM_ENTREE));
                                    sLigne = sbRSFParam.ToString();
                                }

                                // Unknown types are logged with the line number and counted as
                                // errors.
                                if (OdTypRSF.sFmt == "X")
                                {
                                    fLog.WriteLine("ligne n°{0} [TYPE INCONNU] :{1}", iLigne.ToString("########0"), sLigne);
                                    iErr++; //Incrementation de  la variable iErr
                                }
                                else
                                {
                                    // The expected length comes from the type object; a mismatch
                                    // is logged with both lengths.
                                    if (OdTypRSF.iLong != sLigne.Length)
                                    {
                                        fLog.WriteLine("ligne n°{2} [LONGUEUR INCORRECTE :{1} car trouvés, {0} car attendus] :{3}", OdTypRSF.iLong, sLigne.Length, iLigne.ToString("########0"), sLigne);
                                        iErr++; //Incrementation de la variable iErr
                                    }
                                    else
                                    {
                                        //Renumérotation des enregistrements B, C et M
                                        if (OdTypRSF.sFmt == "C" || OdTypRSF.sFmt == "B" || OdTypRSF.sFmt == "M")
                                        {
                                            // Characters 28 to 36 get the number of the latest A
                                            // record, tying the detail record to it. A B record
                                            // after the second A gets 000000002, and one before
                                            // any A gets 000000000.
                                            sbRSFParam.Remove(0, sbRSFParam.Length);
                                            sbRSFParam.Append(sLigne.Substring(0, 28));
                                            sbRSFParam.Append(iCptEnr.ToString("000000000"));
                                            sbRSFParam.Append(sLigne.Substring(37, sLigne.Length - 37));
                                            sLigne = sbRSFParam.ToString();
                                        }

                                        //Ecriture des lignes correctes dans le fichier de sortie
                                        fWks.WriteLine(sLigne);
                                    }
                                }

                                // The buffer is emptied after every data line, so the A branch
                                // above always starts from an empty builder.
                                sbRSFParam.Remove(0, sbRSFParam.Length);
                            }
                        }
                        else
                        {

                            fLog.WriteLine("ligne n°{0} [LONGUEUR INCORRECTE] :{1}", iLigne.ToString("########0"), sLigne);
                            iErr++; //Incrementation de iErr
                        }
                    }

                }
                #endregion

                //decision => error level null des lignes contenues dans le fichier de l'utilisateur
                if (iErr == iLigne) //Erreur de FOMRMAT LIGNE sur tout le fichier
                {
                    // An empty file gives 0 equal to 0 and so false; headers and blank lines never
                    // count as errors, so any one of them makes the result true.
                    bTtOk = false;
                }
                else
                {
                    bTtOk = true;
                }
            }
            catch (Exception exc)
            {
                // The wrapper keeps only the caught exception's message, not the exception itself.
                throw new OException("Problème dans la génération du fichier de RSF intermédiaire " + System.Environment.NewLine + exc.Message);
            }
            finally
            {
                // The streams are closed whether or not the loop succeeded, so the work and log
                // files hold whatever was written up to that point.
                fWks.Close();
                fUtil.Close();
                fLog.Close();
            }
        }
        /// <summary>
        /// Methode métier permettant de créer pour chaque enregistrement d'un fichier un controle de leur taille et de leur structure
        /// </summary>
        /// <param name="sDir">chemin du dossier utile: WORK LOGS RSF</param>
        public void ControlPrel(string sDir)
        {
            // Same flow as ControlPrel2008, but for the older record layout: the number sits in
            // characters 10 to 16 on seven digits, and C and M records are shortened.
            ORSFType OdTypRSF=new ORSFType();
                        
            StreamReader fUtil = new StreamReader(sFicUtil, Encoding.Default);       //Flux de lecture du fichier de l'utilisateur
            StreamWriter fWks = new StreamWriter(sDir + @"\wks" + sFicGen, false, Encoding.Default);       //Flux d'écriture fichier temporaire valide pour RSF
            StreamWriter fLog = new StreamWriter(sDir + @"\log" + sFicLog, false, Encoding.Default);       //Flux d'écriture log de controle pour RSF

            StringBuilder sbRSFParam = new StringBuilder(255);       //String pour la reconstitution des lignes  pour validation RSF
            string sLigIso=string.Empty;
            string sLigne;          //String contenant la ligne à vérifier
            int iLigne = 0;         //Integer pour le compteur de ligne
            int iErr = 0;           //Integer pour le compteur d'erreur

            int iCptEnr = 0;

            bool IsEntete = false;


            try
            {
                #region controle de chaque ligne du fichier de l'utilisateur

                while ((sLigne = fUtil.ReadLine()) != null)
                {
                    iLigne++;
                    if (sLigne.Trim() != String.Empty)
                    {
                        // The threshold is 17 because the rebuild below keeps characters 0 to 9
                        // and reads from index 17.
                        if (sLigne.Length > 17)
                        {
                            OdTypRSF.Typage(sLigne.Substring(0,1));

                            if (sLigne.Length == ORSF.ENTETE)
                            {
                                //écrit l'entete dans fichier wks
                                fWks.WriteLine(sLigne);
                                IsEntete = true;
                            }
                            else
                            {
                              if(!IsEntete) //Ecriture de l'entete s'il n'en possède pas
                              {
                                  fWks.WriteLine(sLigIso.PadLeft(ORSF.ENTETE,' '));
                                  IsEntete = true;
                              }
                                if(OdTypRSF.sFmt=="A")
                                {
                                    iCptEnr++;
                                    
                                    // An A record whose length equals iLongSus loses the two
                                    // characters at index 10, which shortens it by two before the
                                    // renumbering.
                                    if(OdTypRSF.iLongSus==sLigne.Length)
                                    {
                                        sLigne=sLigne.Remove(10,2);
                                    }
                                }
                            
                                // Unlike ControlPrel2008, every typed line is rebuilt here,
                                // unknown types included, so logged lines already show the new
                                // number. Non-A records take the number of the latest A; the
                                // seventh A gets 0000007.
                                sbRSFParam.Append(sLigne.Substring(0, 10));
                                sbRSFParam.Append(iCptEnr.ToString("0000000"));
                                sbRSFParam.Append(sLigne.Substring(17, sLigne.Length - 17));
                            
                                sLigne=sbRSFParam.ToString();

                                if(OdTypRSF.sFmt=="X")
                                {
                                    fLog.WriteLine("ligne n°{0} [TYPE INCONNU] :{1}", iLigne.ToString("########0"), sLigne);
                                    iErr++; //Incrementation de  la variable iErr
                                }
                                else
                                {
                                    // The length check runs on the rebuilt line, after any
                                    // shortening of A records.
                                    if(OdTypRSF.iLong!=sLigne.Length)
                                    {
                                        fLog.WriteLine("ligne n°{2} [LONGUEUR INCORRECTE :{1} car trouvés, {0} car attendus] :{3}", OdTypRSF.iLong, sLigne.Length, iLigne.ToString("########0"), sLigne);
                                        iErr++; //Incrementation de la variable iErr
                                    }
                                    else
                                    {
                                
                                        #region ALLEGEMENT DU FICHIER POUR PREFACE4
                                        if (OdTypRSF.sFmt=="C")
                                        {
                                            //Suppression du champ mt_rmbt_amo pour les enregistrements C
                                            sbRSFParam.Remove(0, sbRSFParam.Length);
                                            // The field of width LG_MT_RMBT_AMC at POS_MT_RMBT_AMC
                                            // is replaced by the two characters found at
                                            // POS_DAT_ACT + 2 followed by four spaces, so the line
                                            // length changes by six minus that width.
                                            sbRSFParam.Append(sLigne.Substring(0, OFmtRSF_C_MCO.POS_MT_RMBT_AMC));
                                            sbRSFParam.Append(sLigne.Substring(OFmtRSF_C_MCO.POS_DAT_ACT + 2, 2));
                                            sbRSFParam.Append("    ");
                                            sbRSFParam.Append(sLigne.Substring(OFmtRSF_C_MCO.POS_MT_RMBT_AMC + OFmtRSF_C.LG_MT_RMBT_AMC,
                                                                               sLigne.Length - OFmtRSF_C_MCO.POS_MT_RMBT_AMC - OFmtRSF_C.LG_MT_RMBT_AMC));
                                            sLigne = sbRSFParam.ToString();
                                        }

                                        //Suppression du champ mt_die_amo pour les enregistrements M
                                        if (OdTypRSF.sFmt=="M")
                                        {
                                            sbRSFParam.Remove(0, sbRSFParam.Length);
                                            // For M records the field of width LG_DENT at
                                            // POS_DENT_1 is replaced by the two characters at
                                            // POS_DAT_ACT + 2, which changes the length by two
                                            // minus that width.
                                            sbRSFParam.Append(sLigne.Substring(0, OFmtRSF_M_MCO.POS_DENT_1));
                                            sbRSFParam.Append(sLigne.Substring(OFmtRSF_M_MCO.POS_DAT_ACT + 2, 2));
                                            sbRSFParam.Append(sLigne.Substring(OFmtRSF_M_MCO.POS_DENT_1 + OFmtRSF_M.LG_DENT, 
                                                                              sLigne.Length - OFmtRSF_M_MCO.POS_DENT_1 - OFmtRSF_M.LG_DENT));
                                            sLigne = sbRSFParam.ToString();
                                        }
                                        #endregion

                                        //Ecriture des lignes correctes dans le fichier de sortie
                                        fWks.WriteLine(sLigne);
                                    }
                                }

                                // Cleared so that the next line starts from an empty buffer.
                                sbRSFParam.Remove(0, sbRSFParam.Length);
                            }
                        }
                        else
                        {

                            fLog.WriteLine("ligne n°{0} [LONGUEUR INCORRECTE] :{1}", iLigne.ToString("########0"), sLigne);
                            iErr++; //Incrementation de iErr
                        }
                    }

                }
                #endregion

                //decision => error level null des lignes contenues dans le fichier de l'utilisateur
                if (iErr == iLigne) //Erreur de FOMRMAT LIGNE sur tout le fichier
                {
                    bTtOk = false;
                }
                else
                {
                    bTtOk = true;
                }
            }
            catch (Exception exc)
            {
                throw new OException("Problème dans la génération du fichier de RSF intermédiaire "+System.Environment.NewLine+exc.Message);
            }
            finally
            {
                fWks.Close();
                fUtil.Close();
                fLog.Close();
            }
        }
        #endregion
        /// <summary>
        /// Destructeur referençant l'objet
        /// </summary>
        public void Dispose()
        {
            // Only the names are cleared; the files already written remain.
            FicLog = null;
            FicGen = null;
            FicUtil = null;
        }
    }
}

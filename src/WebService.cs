/*
 * Maps a state code, an environment flag and a model to the endpoint of one NF-e service. URL
 * dispatches on the service name to one of three private lookup methods. Each lookup runs a chain
 * of independent if blocks, one per state or per group of states sharing a virtual SEFAZ, and the
 * last matching block wins. Two of the lookups then let model 65 overwrite the model 55 address
 * for PR and the SVRS states. Nothing is cached or shared, so every call depends only on its
 * arguments.
 */
namespace IxreLor
{
    /// <summary>
    /// Tabela dos endereços dos web services de NF-e (modelo 55) e NFC-e (modelo 65) por UF,
    /// ambiente e serviço, usada por EnvioLoteAutorizacao, EnvioLote e ConsultaNFe.
    /// </summary>
    public class WebService
    {
        /// <summary>
        /// Devolve a URL do serviço ("NFEAUTORIZACAO", "NFERECEPCAO" ou "NFECONSULTAPROTOCOLO").
        /// Só "P" escolhe produção; qualquer outro valor escolhe homologação. Uma UF ou um serviço
        /// fora da tabela devolve null.
        /// </summary>
        public string URL(string UF, string tipoAmb, string servico, string Modelo)
        {
            // Starts as null so that an unknown servico, including null or lowercase text, falls
            // through all three tests and is returned unchanged.
            string xURLWS = null;

            // The comparisons are exact and case-sensitive, so "nfeautorizacao" matches nothing
            // and yields null.
            if (servico == "NFEAUTORIZACAO")
            {
                // Modelo is forwarded so the lookup can swap in an NFC-e address after picking the
                // state's model 55 one.
                xURLWS = NfeAutorizacao(UF, tipoAmb, Modelo);
            }

            // Only this branch drops the Modelo argument. Adding a model 65 address for this
            // service means changing both this call and NfeRecepcao's signature.
            if (servico == "NFERECEPCAO")
            {
                xURLWS = NfeRecepcao(UF, tipoAmb);
            }

            // The three service names are distinct strings, so at most one of these blocks runs
            // and no later test can overwrite an earlier result.
            if (servico == "NFECONSULTAPROTOCOLO")
            {
                // Like the authorization lookup, this one receives Modelo for its final model 65
                // step.
                xURLWS = NfeConsultaProtocolo(UF, tipoAmb, Modelo);
            }

            // Null means no entry matched; nothing here throws for bad input.
            return xURLWS;
        }

        /// <summary>
        /// Autorização de lote de NF-e/NFC-e, leiaute 3.10.
        /// </summary>
        private string NfeAutorizacao(string UF, string tipoAmb, string Modelo)
        {
            // Null remains the answer only for a UF outside the 27 codes below. Every state and DF
            // appears in exactly one block or group, so a valid uppercase code always gets an
            // address.
            string xURLWS = null;

            // Each state has its own if rather than an else-if. Because the groups are disjoint,
            // only one of them can match a given UF before the model 65 step.
            if (UF == "AM")
            {
                // The check is case-sensitive, so a lowercase "p" lands in the homologation branch
                // just like "H" or null.
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://homnfe.sefaz.am.gov.br/services2/services/NfeAutorizacao";
                }
            }

            // Whitespace is not trimmed, so " BA" or "BA " matches no block and the result stays
            // null.
            if (UF == "BA")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ba.gov.br/webservices/NfeAutorizacao/NfeAutorizacao.asmx";
                }
                else
                {
                    xURLWS = "https://hnfe.sefaz.ba.gov.br/webservices/NfeAutorizacao/NfeAutorizacao.asmx";
                }
            }

            if (UF == "CE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ce.gov.br/nfe2/services/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://nfeh.sefaz.ce.gov.br/nfe2/services/NfeAutorizacao";
                }
            }

            if (UF == "GO")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeAutorizacao";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeAutorizacao";
                }
            }

            // MS production and homologation addresses differ in more than the host, so both
            // branches must be edited when its address changes.
            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.ms.gov.br/producao/services2/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.ms.gov.br/homologacao/services2/NfeAutorizacao";
                }
            }

            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao";
                }
            }

            if (UF == "PE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeAutorizacao";
                }
                else
                {
                    xURLWS = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeAutorizacao";
                }
            }

            // PR's own paths end in the suffix 3. When Modelo is "65", its NFC-e addresses later
            // in this method replace these.
            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.pr.gov.br/nfe/NFeAutorizacao3";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeAutorizacao3";
                }
            }

            // RS is listed alone, not in the SVRS group, so for model 65 it keeps this model 55
            // address.
            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                }
                else
                {
                    xURLWS = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                }
            }

            // SP is the last single-state block. The group tests that follow cannot match SP, so
            // its value here is final for both models.
            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/ws/nfeautorizacao.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeautorizacao.asmx";
                }
            }

            // Estas UFs usam a SEFAZ Virtual do Ambiente Nacional (SVAN).
            if (UF == "MA" | UF == "PA" | UF == "PI")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://www.sefazvirtual.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx";
                }
                else
                {
                    xURLWS = "https://hom.sefazvirtual.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx";
                }
            }

            // Estas UFs usam a SEFAZ Virtual do RS (SVRS).
            if (UF == "AC" | UF == "AL" | UF == "AP" | UF == "DF" | UF == "ES" | UF == "PB" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "RR" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                // The list of 13 codes just above is repeated in the model 65 block below and in
                // the other two lookups. A state moved into or out of SVRS has to be changed in
                // every copy, or for model 65 it would keep the SVRS model 55 address.
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                }
                else
                {
                    xURLWS = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                }
            }

            // NFC-e (modelo 65): PR e as UFs da SVRS têm endereços próprios; nas demais UFs fica o
            // endereço do modelo 55.
            if (Modelo == "65")
            {
                // The override works only because it comes after every model 55 assignment. Placed
                // earlier, the UF blocks above would overwrite the NFC-e address again.
                if (UF == "PR")
                {
                    if (tipoAmb == "P")
                    {
                        xURLWS = "https://nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3";
                    }
                    else
                    {
                        xURLWS = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3";
                    }
                }

                // Trace for UF "SC", tipoAmb "H", Modelo "65": the SVRS group above set the model
                // 55 homologation address, and this block replaces it with the NFC-e homologation
                // one. With UF "SP", nothing here matches and the SP model 55 address is returned.
                // The single | evaluates every comparison, which gives the same result as || for
                // these side-effect-free tests.
                if (UF == "AC" | UF == "AL" | UF == "AP" | UF == "DF" | UF == "ES" | UF == "PB" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "RR" | UF == "SC" | UF == "SE" | UF == "TO")
                {
                    if (tipoAmb == "P")
                    {
                        xURLWS = "https://nfce.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                    }
                    else
                    {
                        xURLWS = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx";
                    }
                }
            }

            // Modelo values other than exactly "65", including "55", empty or null, leave the
            // model 55 address in place.
            return xURLWS;
        }

        /// <summary>
        /// Recepção de lote de NF-e, leiaute 2.00. A NFC-e não tem esse serviço e fica com o
        /// endereço do modelo 55.
        /// </summary>
        private string NfeRecepcao(string UF, string tipoAmb)
        {
            // Same shape as NfeAutorizacao but without the model step; null again means only a UF
            // outside the 27 codes.
            string xURLWS = null;

            // Each state's address here differs from its NfeAutorizacao address in more than the
            // service name. The tables are therefore kept separately, and each must be edited on
            // its own.
            if (UF == "AM")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.am.gov.br/services2/services/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://homnfe.sefaz.am.gov.br/services2/services/NfeRecepcao2";
                }
            }

            if (UF == "BA")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ba.gov.br/webservices/nfenw/NfeRecepcao2.asmx";
                }
                else
                {
                    xURLWS = "https://hnfe.sefaz.ba.gov.br/webservices/nfenw/NfeRecepcao2.asmx";
                }
            }

            if (UF == "CE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ce.gov.br/nfe2/services/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://nfeh.sefaz.ce.gov.br/nfe2/services/NfeRecepcao2";
                }
            }

            if (UF == "GO")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeRecepcao2";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeRecepcao2";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.ms.gov.br/producao/services2/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.ms.gov.br/homologacao/services2/NfeRecepcao2";
                }
            }

            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeRecepcao2";
                }
            }

            if (UF == "PE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeRecepcao2";
                }
                else
                {
                    xURLWS = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeRecepcao2";
                }
            }

            // PR uses a different host name here than in the other two lookups, and this method
            // has no model 65 replacement for it.
            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2";
                }
            }

            // RS points here to a host name that differs from the RS entries in NfeAutorizacao and
            // NfeConsultaProtocolo. A change to RS addresses has to be checked in each lookup.
            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.sefaz.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/nfeweb/services/nferecepcao2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/nfeweb/services/NfeRecepcao2.asmx";
                }
            }

            // Estas UFs usam a SEFAZ Virtual do Ambiente Nacional (SVAN).
            if (UF == "MA" | UF == "PA" | UF == "PI")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://www.sefazvirtual.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx";
                }
                else
                {
                    xURLWS = "https://hom.sefazvirtual.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx";
                }
            }

            // Estas UFs usam a SEFAZ Virtual do RS (SVRS).
            if (UF == "AC" | UF == "AL" | UF == "AP" | UF == "DF" | UF == "ES" | UF == "PB" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "RR" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                // The SVRS group in this lookup also uses a different host name from the SVRS
                // entries of the other two lookups.
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx";
                }
            }

            return xURLWS;
        }

        /// <summary>
        /// Consulta da situação da NF-e/NFC-e pela chave de acesso, leiaute 3.10.
        /// </summary>
        private string NfeConsultaProtocolo(string UF, string tipoAmb, string Modelo)
        {
            // Same order as NfeAutorizacao: the per-state blocks, then the SVAN and SVRS groups,
            // then the model 65 override.
            string xURLWS = null;

            if (UF == "AM")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.am.gov.br/services2/services/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://homnfe.sefaz.am.gov.br/services2/services/NfeConsulta2";
                }
            }

            // BA's path has no version suffix, while most states here end in 2 and PR in 3. Each
            // entry is a literal rather than being built from a pattern, so no rule derives one
            // address from another.
            if (UF == "BA")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ba.gov.br/webservices/NfeConsulta/NfeConsulta.asmx";
                }
                else
                {
                    xURLWS = "https://hnfe.sefaz.ba.gov.br/webservices/NfeConsulta/NfeConsulta.asmx";
                }
            }

            if (UF == "CE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ce.gov.br/nfe2/services/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://nfeh.sefaz.ce.gov.br/nfe2/services/NfeConsulta2";
                }
            }

            if (UF == "GO")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeConsulta2";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeConsulta2";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.ms.gov.br/producao/services2/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.ms.gov.br/homologacao/services2/NfeConsulta2";
                }
            }

            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta2";
                }
            }

            if (UF == "PE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeConsulta2";
                }
                else
                {
                    xURLWS = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeConsulta2";
                }
            }

            // This is PR's model 55 entry. For Modelo "65", the block at the end replaces it with
            // PR's NFC-e address.
            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.pr.gov.br/nfe/NFeConsulta3";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeConsulta3";
                }
            }

            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }
                else
                {
                    xURLWS = "https://nfe-homologacao.sefazrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }
            }

            // SP keeps this address for model 65 as well, because the override below covers only
            // PR and the SVRS group.
            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/ws/nfeconsulta2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeconsulta2.asmx";
                }
            }

            // Estas UFs usam a SEFAZ Virtual do Ambiente Nacional (SVAN).
            if (UF == "MA" | UF == "PA" | UF == "PI")
            {
                // MA, PA and PI have no NFC-e entry in the override block, so a model 65 query for
                // them returns this shared address.
                if (tipoAmb == "P")
                {
                    xURLWS = "https://www.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx";
                }
                else
                {
                    xURLWS = "https://hom.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx";
                }
            }

            // Estas UFs usam a SEFAZ Virtual do RS (SVRS).
            if (UF == "AC" | UF == "AL" | UF == "AP" | UF == "DF" | UF == "ES" | UF == "PB" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "RR" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                // Must list the same 13 codes as the model 65 block below, for the same reason as
                // in NfeAutorizacao.
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }
                else
                {
                    xURLWS = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }
            }

            // NFC-e (modelo 65): PR e as UFs da SVRS têm endereços próprios; nas demais UFs fica o
            // endereço do modelo 55.
            if (Modelo == "65")
            {
                // Trace for UF "PR", tipoAmb "P", Modelo "65": the PR block above set the NF-e
                // production address and this branch overwrites it with the NFC-e production one.
                // The SVRS test below does not match, so that value is returned.
                if (UF == "PR")
                {
                    if (tipoAmb == "P")
                    {
                        xURLWS = "https://nfce.fazenda.pr.gov.br/nfce/NFeConsulta3";
                    }
                    else
                    {
                        xURLWS = "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeConsulta3";
                    }
                }

                if (UF == "AC" | UF == "AL" | UF == "AP" | UF == "DF" | UF == "ES" | UF == "PB" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "RR" | UF == "SC" | UF == "SE" | UF == "TO")
                {
                    if (tipoAmb == "P")
                    {
                        xURLWS = "https://nfce.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                    }
                    else
                    {
                        xURLWS = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                    }
                }
            }

            // Null only when UF matched none of the blocks; Modelo alone can never turn a found
            // address into null.
            return xURLWS;
        }
    }
}

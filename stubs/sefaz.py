#!/usr/bin/env python3
"""Stand-in (substituto local) dos web services das autoridades fiscais: SEFAZ de NF-e e CT-e e
SEF/SC do PAF-ECF. Não é o serviço real: serve só para o IxreLor rodar e ser testado nesta máquina,
que não alcança os hosts oficiais.

Roda como proxy HTTP em 127.0.0.1 (o http_proxy do Mono aponta para ele): responde a CONNECT host:443
com TLS sob um certificado daquele host assinado pela CA de stubs/run.sh, e responde direto às
requisições http://. Cada operação é respondida a partir da requisição e do que ficou guardado em
memória nesta execução, no leiaute dos manuais (cStat, xMotivo, protocolos e recibos de um contador).

Uso: sefaz.py PASTA_DA_CA ARQUIVO_DA_PORTA
"""
import base64, datetime, gzip, http.server, io, itertools, os, re, socketserver, ssl, subprocess
import sys, tempfile, threading, zipfile
from xml.dom import minidom
from xml.sax.saxutils import escape

NS_NFE = 'http://www.portalfiscal.inf.br/nfe'
NS_CTE = 'http://www.portalfiscal.inf.br/cte'
NS_SOAP = {'1.1': 'http://schemas.xmlsoap.org/soap/envelope/', '1.2': 'http://www.w3.org/2003/05/soap-envelope'}
VER_APLIC = 'IXRELOR-STANDIN'

contador = itertools.count(1)
trava = threading.RLock()
recibos, recibos_paf = {}, {}


# --- XML ---------------------------------------------------------------------------------------

def filhos(no):
    return [c for c in no.childNodes if c.nodeType == c.ELEMENT_NODE]


def achar(no, *nomes):
    """Desce pelos filhos de nome local igual a cada um dos nomes; None se faltar algum."""
    for nome in nomes:
        no = next((c for c in filhos(no) if c.localName == nome), None) if no else None
    return no


def texto(no, *nomes):
    no = achar(no, *nomes)
    return ''.join(t.data for t in no.childNodes if t.nodeType == t.TEXT_NODE).strip() if no else ''


def el(tag, *conteudo, **atributos):
    """Monta um elemento: strings de conteúdo já são XML; None some; atributos com '_' viram ':'."""
    attrs = ''.join(' %s="%s"' % (k.replace('_', ':'), escape(str(v), {'"': '&quot;'})) for k, v in atributos.items())
    return '<%s%s>%s</%s>' % (tag, attrs, ''.join(c for c in conteudo if c is not None), tag)


def campos(**valores):
    return ''.join(el(k, escape(str(v))) for k, v in valores.items() if v is not None)


def agora():
    return datetime.datetime.now().astimezone().replace(microsecond=0).isoformat()


def numero():
    with trava:
        return next(contador)


def protocolo(cuf):
    return '1%s%s%010d' % (cuf.zfill(2)[-2:], agora()[2:4], numero())


# --- Documentos fiscais (CT-e e NF-e) -----------------------------------------------------------

GUARDADOS = {'CTe': {}, 'NFe': {}}
MOTIVOS = {
    'CTe': {'100': 'Autorizado o uso do CT-e', '101': 'Cancelamento de CT-e homologado',
            '204': 'Rejeição: Duplicidade de CT-e', '217': 'Rejeição: CT-e não consta na base de dados da SEFAZ',
            '218': 'Rejeição: CT-e já está cancelado na base de dados da SEFAZ'},
    'NFe': {'100': 'Autorizado o uso da NF-e', '101': 'Cancelamento de NF-e homologado',
            '204': 'Rejeição: Duplicidade de NF-e', '217': 'Rejeição: NF-e não consta na base de dados da SEFAZ',
            '218': 'Rejeição: NF-e já está cancelada na base de dados da SEFAZ'},
}
REJEICOES = {'222': 'Rejeição: Protocolo de Autorização de Uso difere do cadastrado',
             '225': 'Rejeição: Falha no Schema XML (documento sem assinatura digital)',
             '298': 'Rejeição: Assinatura difere do padrão do Sistema'}


def motivo(modelo, cstat):
    return MOTIVOS[modelo].get(cstat) or REJEICOES[cstat]


def rejeicao_assinatura(documento, inf):
    """225 sem Signature, 298 quando a Reference não aponta para o Id assinado, None se assinado."""
    sig = achar(documento, 'Signature')
    if sig is None:
        return '225'
    refs = sig.getElementsByTagNameNS('*', 'Reference')
    return None if refs and refs[0].getAttribute('URI') == '#' + inf.getAttribute('Id') else '298'


def prot(d):
    """protCTe/protNFe do documento guardado (ou rejeitado)."""
    m = d['modelo']
    return el('prot' + m, el('infProt', campos(tpAmb=d['tpAmb'], verAplic=VER_APLIC, **{'ch' + m: d['chave']},
              dhRecbto=d['dhRecbto'], nProt=d.get('nProt'), digVal=d['digVal'] or None, cStat=d['cStat'],
              xMotivo=d['xMotivo'])), versao=d['versao'])


def autorizar_lote(doc, cuf, modelo):
    """Autoriza cada documento assinado do lote e guarda-o; devolve (tpAmb, protocolos)."""
    tp_amb, prots = '', []
    for documento in doc.getElementsByTagNameNS('*', modelo):
        inf = achar(documento, 'infCte' if modelo == 'CTe' else 'infNFe')
        tp_amb = texto(inf, 'ide', 'tpAmb')
        d = {'modelo': modelo, 'chave': inf.getAttribute('Id')[3:], 'tpAmb': tp_amb, 'inf': inf,
             'versao': doc.getAttribute('versao'), 'dhRecbto': agora(),
             'digVal': ''.join(t.data for v in documento.getElementsByTagNameNS('*', 'DigestValue') for t in v.childNodes)}
        cstat = rejeicao_assinatura(documento, inf) or ('204' if d['chave'] in GUARDADOS[modelo] else '100')
        d.update(cStat=cstat, xMotivo=motivo(modelo, cstat))
        if cstat == '100':
            d.update(nProt=protocolo(cuf), xml=documento.toxml(), nsu=numero())
            GUARDADOS[modelo][d['chave']] = d
        prots.append(prot(d))
    return tp_amb, prots


def situacao(modelo, chave):
    """(documento guardado ou None, cStat: 100 autorizado, 101 cancelado, 217 desconhecido)."""
    d = GUARDADOS[modelo].get(chave)
    return d, '217' if d is None else '101' if d.get('cancelado') else '100'


def cancelar(modelo, chave, nprot):
    """Cancela o documento autorizado com esse protocolo; devolve o cStat da rejeição ou None."""
    d, cstat = situacao(modelo, chave)
    if cstat == '100' and nprot == d['nProt']:
        d['cancelado'] = True
        return None
    return {'101': '218', '100': '222'}.get(cstat, cstat)


def novo_recibo(cuf, prots):
    nrec = '%s1%012d' % (cuf.zfill(2)[-2:], numero())
    recibos[nrec] = prots
    return nrec


# --- CT-e --------------------------------------------------------------------------------------

def cons_stat_serv_cte(doc, cuf):
    return el('retConsStatServCte', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, cStat=107,
              xMotivo='Serviço em Operação', cUF=cuf, dhRecbto=agora(), tMed=1),
              versao=doc.getAttribute('versao'), xmlns=NS_CTE)


def envi_cte(doc, cuf):
    tp_amb, prots = autorizar_lote(doc, cuf, 'CTe')
    return el('retEnviCte', campos(tpAmb=tp_amb, cUF=cuf, verAplic=VER_APLIC, cStat=103,
              xMotivo='Lote recebido com sucesso'),
              el('infRec', campos(nRec=novo_recibo(cuf, prots), dhRecbto=agora(), tMed=1)),
              versao=doc.getAttribute('versao'), xmlns=NS_CTE)


def cons_reci_cte(doc, cuf):
    nrec = texto(doc, 'nRec')
    cstat, xmotivo = ('104', 'Lote processado') if nrec in recibos else ('106', 'Lote não localizado')
    return el('retConsReciCTe', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, nRec=nrec, cStat=cstat,
              xMotivo=xmotivo, cUF=cuf), *recibos.get(nrec, []), versao=doc.getAttribute('versao'), xmlns=NS_CTE)


def cons_sit_cte(doc, cuf):
    d, cstat = situacao('CTe', texto(doc, 'chCTe'))
    return el('retConsSitCTe', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, cStat=cstat,
              xMotivo=motivo('CTe', cstat), cUF=cuf), prot(d) if d else None,
              versao=doc.getAttribute('versao'), xmlns=NS_CTE)


def evento_cte(doc, cuf):
    """Só o evento de cancelamento (110111) é atendido."""
    inf = achar(doc, 'infEvento')
    chave, tp_evento = texto(inf, 'chCTe'), texto(inf, 'tpEvento')
    if tp_evento != '110111':
        cstat, xmotivo = '490', 'Rejeição: Tipo de evento não atendido por este serviço'
    else:
        cstat = cancelar('CTe', chave, texto(inf, 'detEvento', 'evCancCTe', 'nProt'))
        xmotivo = motivo('CTe', cstat) if cstat else 'Evento registrado e vinculado a CT-e'
    return el('retEventoCTe', el('infEvento', campos(tpAmb=texto(inf, 'tpAmb'), verAplic=VER_APLIC,
              cOrgao=texto(inf, 'cOrgao'), cStat=cstat or '135', xMotivo=xmotivo, chCTe=chave, tpEvento=tp_evento,
              nSeqEvento=texto(inf, 'nSeqEvento'), dhRegEvento=agora(), nProt=None if cstat else protocolo(cuf))),
              versao=doc.getAttribute('versao'), xmlns=NS_CTE)


# --- NF-e --------------------------------------------------------------------------------------

def nfe_proc(d):
    return el('nfeProc', d['xml'], prot(d), versao=d['versao'], xmlns=NS_NFE)


def envi_nfe(doc, cuf):
    """Lote 3.10 (NfeAutorizacao, síncrono com indSinc 1) ou 2.00 (NfeRecepcao2, sempre com recibo)."""
    tp_amb, prots = autorizar_lote(doc, cuf, 'NFe')
    if texto(doc, 'indSinc') == '1':
        resultado = campos(cStat=104, xMotivo='Lote processado', cUF=cuf, dhRecbto=agora()) + ''.join(prots)
    else:
        resultado = campos(cStat=103, xMotivo='Lote recebido com sucesso', cUF=cuf, dhRecbto=agora()) + \
            el('infRec', campos(nRec=novo_recibo(cuf, prots), tMed=1))
    return el('retEnviNFe', campos(tpAmb=tp_amb, verAplic=VER_APLIC), resultado,
              versao=doc.getAttribute('versao'), xmlns=NS_NFE)


def cons_sit_nfe(doc, cuf):
    d, cstat = situacao('NFe', texto(doc, 'chNFe'))
    return el('retConsSitNFe', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, cStat=cstat,
              xMotivo=motivo('NFe', cstat), cUF=cuf, dhRecbto=agora(), chNFe=texto(doc, 'chNFe')),
              prot(d) if d else None, versao=doc.getAttribute('versao'), xmlns=NS_NFE)


def canc_nfe(doc, cuf):
    inf = achar(doc, 'infCanc')
    cstat = cancelar('NFe', texto(inf, 'chNFe'), texto(inf, 'nProt'))
    return el('retCancNFe', el('infCanc', campos(tpAmb=texto(inf, 'tpAmb'), verAplic=VER_APLIC,
              cStat=cstat or '101', xMotivo=motivo('NFe', cstat or '101'), cUF=cuf, chNFe=texto(inf, 'chNFe'),
              dhRecbto=agora(), nProt=None if cstat else protocolo(cuf))),
              versao=doc.getAttribute('versao'), xmlns=NS_NFE)


def do_destinatario(cnpj, ult_nsu):
    """NF-e autorizadas para o CNPJ do destinatário com NSU depois de ult_nsu, em ordem de NSU."""
    return sorted((d for d in GUARDADOS['NFe'].values() if texto(d['inf'], 'dest', 'CNPJ') == cnpj
                   and d['nsu'] > ult_nsu), key=lambda d: d['nsu'])


def cons_nfe_dest(doc, cuf):
    ult_nsu = int(texto(doc, 'ultNSU') or 0)
    achadas = do_destinatario(texto(doc, 'CNPJ'), ult_nsu)
    cstat, xmotivo = ('138', 'Documento localizado para o Destinatário') if achadas else \
        ('137', 'Nenhum documento localizado para o Destinatário')
    res = [el('ret', el('resNFe', campos(chNFe=d['chave'], CNPJ=texto(d['inf'], 'emit', 'CNPJ'),
              xNome=texto(d['inf'], 'emit', 'xNome'), IE=texto(d['inf'], 'emit', 'IE'),
              dEmi=(texto(d['inf'], 'ide', 'dhEmi') or texto(d['inf'], 'ide', 'dEmi'))[:10],
              tpNF=texto(d['inf'], 'ide', 'tpNF'), vNF=texto(d['inf'], 'total', 'ICMSTot', 'vNF'),
              digVal=d['digVal'], dhRecbto=d['dhRecbto'], cSitNFe=3 if d.get('cancelado') else 1, cSitConf=0),
              NSU='%015d' % d['nsu'])) for d in achadas]
    return el('retConsNFeDest', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, cStat=cstat, xMotivo=xmotivo,
              dhResp=agora(), indCont=0, ultNSU='%015d' % max([ult_nsu] + [d['nsu'] for d in achadas])), *res,
              versao=doc.getAttribute('versao'), xmlns=NS_NFE)


def download_nfe(doc, cuf):
    """Entrega o nfeProc de cada chave pedida, só ao destinatário da NF-e."""
    cnpj, rets = texto(doc, 'CNPJ'), []
    for ch in doc.getElementsByTagNameNS('*', 'chNFe'):
        chave = ''.join(t.data for t in ch.childNodes).strip()
        d, cstat = situacao('NFe', chave)
        if d is None:
            rets.append(el('retNFe', campos(chNFe=chave, cStat=cstat, xMotivo=motivo('NFe', cstat))))
        elif texto(d['inf'], 'dest', 'CNPJ') != cnpj:
            rets.append(el('retNFe', campos(chNFe=chave, cStat=640,
                                            xMotivo='Rejeição: CNPJ do solicitante não é o destinatário da NF-e')))
        else:
            rets.append(el('retNFe', campos(chNFe=chave, cStat=140, xMotivo='Download disponibilizado'),
                           el('procNFe', nfe_proc(d))))
    return el('retDownloadNFe', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, cStat=139,
              xMotivo='Pedido de Download processado', dhResp=agora()), *rets,
              versao=doc.getAttribute('versao'), xmlns=NS_NFE)


def dist_dfe_int(doc, cuf):
    ult_nsu = int(texto(doc, 'distNSU', 'ultNSU') or 0)
    achadas = do_destinatario(texto(doc, 'CNPJ'), ult_nsu)
    cstat, xmotivo = ('138', 'Documento(s) localizado(s)') if achadas else ('137', 'Nenhum documento localizado')
    docs = [el('docZip', base64.b64encode(gzip.compress(nfe_proc(d).encode('utf-8'))).decode(),
               NSU='%015d' % d['nsu'], schema='procNFe_v%s.xsd' % d['versao']) for d in achadas]
    return el('retDistDFeInt', campos(tpAmb=texto(doc, 'tpAmb'), verAplic=VER_APLIC, cStat=cstat, xMotivo=xmotivo,
              dhResp=agora(), ultNSU='%015d' % max([ult_nsu] + [d['nsu'] for d in achadas]),
              maxNSU='%015d' % max([ult_nsu] + [d['nsu'] for d in GUARDADOS['NFe'].values()])),
              el('loteDistDFeInt', *docs) if docs else None, versao=doc.getAttribute('versao'), xmlns=NS_NFE)


WSDL = 'http://www.portalfiscal.inf.br/%s/wsdl/%s'
# Documento recebido: (namespace do serviço que o atende, operação, resposta).
SERVICOS = {
    'consStatServCte': (WSDL % ('cte', 'CteStatusServico'), 'cteStatusServicoCT', cons_stat_serv_cte),
    'enviCTe': (WSDL % ('cte', 'CteRecepcao'), 'cteRecepcaoLote', envi_cte),
    'consReciCTe': (WSDL % ('cte', 'CteRetRecepcao'), 'cteRetRecepcao', cons_reci_cte),
    'consSitCTe': (WSDL % ('cte', 'CteConsulta'), 'cteConsultaCT', cons_sit_cte),
    'eventoCTe': (WSDL % ('cte', 'CteRecepcaoEvento'), 'cteRecepcaoEvento', evento_cte),
    'enviNFe': (WSDL % ('nfe', 'NfeAutorizacao'), 'nfeAutorizacaoLote', envi_nfe),
    'consSitNFe': (WSDL % ('nfe', 'NfeConsulta2'), 'nfeConsultaNF2', cons_sit_nfe),
    'cancNFe': (WSDL % ('nfe', 'NfeCancelamento2'), 'nfeCancelamentoNF2', canc_nfe),
    'consNFeDest': (WSDL % ('nfe', 'NfeConsultaDest'), 'nfeConsultaNFDest', cons_nfe_dest),
    'downloadNFe': (WSDL % ('nfe', 'NfeDownloadNF'), 'nfeDownloadNF', download_nfe),
    'distDFeInt': (WSDL % ('nfe', 'NFeDistribuicaoDFe'), 'nfeDistDFeInteresse', dist_dfe_int),
}
# O lote 2.00 (sem indSinc) vai ao NfeRecepcao2.
LOTE_200 = (WSDL % ('nfe', 'NfeRecepcao2'), 'nfeRecepcaoLote2', envi_nfe)


# --- PAF-ECF (SEF/SC) --------------------------------------------------------------------------

def erro_xml(xml, raiz, validar_assinatura=False, validar_schema=True):
    """Texto do erro do arquivo, ou None quando ele passa nas validações pedidas."""
    try:
        doc = minidom.parseString(xml.encode('utf-8') if isinstance(xml, str) else xml).documentElement
    except Exception as ex:
        return 'Schema inválido: XML mal formado (%s)' % ex
    if validar_schema and doc.localName != raiz:
        return "Schema inválido: elemento raiz '%s', esperado '%s'" % (doc.localName, raiz)
    if validar_assinatura and not doc.getElementsByTagNameNS('*', 'Signature'):
        return 'Assinatura inválida: arquivo sem assinatura digital'
    return None


def validar(raiz):
    def operacao(args):
        erro = erro_xml(args.get('xml', ''), raiz, args.get('validarAssinatura') == 'true',
                        args.get('validarSchema') == 'true')
        return 'Erro - ' + erro if erro else 'Sucesso - arquivo %s válido' % raiz
    return operacao


def enviar(raiz):
    def operacao(args):
        try:
            with zipfile.ZipFile(io.BytesIO(base64.b64decode(args.get('arquivoZip', '')))) as z:
                nomes = z.namelist()
                if len(nomes) != 1:
                    return 'Erro - o zip deve conter um único arquivo XML, contém %d' % len(nomes)
                xml = z.read(nomes[0])
        except zipfile.BadZipFile as ex:
            return 'Erro - arquivo zip inválido (%s)' % ex
        erro = erro_xml(xml, raiz)
        if erro:
            return 'Erro - ' + erro
        recibo = '%015d' % numero()
        datas = ' a '.join(v[:10] for k, v in args.items() if k.startswith('data'))
        recibos_paf[recibo] = (raiz, args.get('cnpj'), datas)
        return 'Sucesso - arquivo recebido. Recibo: %s' % recibo
    return operacao


def consultar(args):
    recibo = args.get('recibo', '')
    if recibo not in recibos_paf:
        return 'Erro - recibo %s não localizado' % recibo
    return 'Sucesso - recibo %s: %s do CNPJ %s (%s) processado' % ((recibo,) + recibos_paf[recibo])


OPERACOES_PAF = {
    'ValidarReducaoZ': validar('ReducaoZ'), 'EnviarReducaoZ': enviar('ReducaoZ'), 'Consultar': consultar,
    'ValidarEstoque': validar('Estoque'), 'EnviarEstoque': enviar('Estoque'),
}


# SEFAZ Virtual (SVRS e SVAN): cada host atende só os cUF das UFs que usam aquele serviço.
UFS_VIRTUAIS = {'sefazvirtual.rs.gov.br': {'12', '27', '16', '53', '32', '25', '33', '24', '11', '14', '42', '28', '17'},
                'sefazvirtual.fazenda.gov.br': {'21', '15', '22', '24'}}


# --- SOAP --------------------------------------------------------------------------------------

def envelope(versao, corpo, cabecalho=''):
    return ('<?xml version="1.0" encoding="utf-8"?>' +
            el('soap:Envelope', el('soap:Header', cabecalho) if cabecalho else '', el('soap:Body', corpo),
               xmlns_soap=NS_SOAP[versao]))


def falha(versao, razao):
    if versao == '1.1':
        return el('soap:Fault', el('faultcode', 'soap:Client'), el('faultstring', escape(razao)))
    return el('soap:Fault', el('soap:Code', el('soap:Value', 'soap:Sender')),
              el('soap:Reason', el('soap:Text', escape(razao), xml_lang='pt')))


def responder_soap(tipo, acao, corpo, host=''):
    """Devolve (status, versão SOAP, XML da resposta) para um pedido SOAP feito a host."""
    versao = '1.2' if 'soap+xml' in tipo else '1.1'
    env = minidom.parseString(corpo).documentElement
    pedido = filhos(achar(env, 'Body'))[0]
    if pedido.namespaceURI == 'http://tempuri.org/' and pedido.localName in OPERACOES_PAF:
        operacao = pedido.localName
        if acao != 'http://tempuri.org/' + operacao:
            return 500, versao, envelope(versao, falha(versao, 'SOAPAction %s não é a de %s' % (acao, operacao)))
        with trava:
            resultado = escape(OPERACOES_PAF[operacao]({c.localName: texto(c) for c in filhos(pedido)}))
        return 200, versao, envelope(versao, el(operacao + 'Response', el(operacao + 'Result', resultado),
                                                xmlns='http://tempuri.org/'))
    cab = filhos(achar(env, 'Header')) if achar(env, 'Header') else []
    embrulhado = pedido.localName not in ('nfeDadosMsg', 'cteDadosMsg')
    doc = filhos(achar(pedido, 'nfeDadosMsg') if embrulhado else pedido)[0]
    ns_servico, operacao, resposta = LOTE_200 if doc.localName == 'enviNFe' and achar(doc, 'indSinc') is None \
        else SERVICOS.get(doc.localName, ('', '', None))
    if resposta is None or pedido.namespaceURI != ns_servico or acao != ns_servico + '/' + operacao \
            or embrulhado != (pedido.localName == operacao):
        return 500, versao, envelope(versao, falha(versao, 'Mensagem %s em %s (ação %s) não é atendida aqui' % (
            doc.localName, pedido.namespaceURI, acao)))
    cuf = texto(cab[0], 'cUF') if cab else ''
    ufs = next((u for sufixo, u in UFS_VIRTUAIS.items() if host.endswith(sufixo)), None)
    if ufs is not None and cuf not in ufs:
        return 500, versao, envelope(versao, falha(versao, 'UF %s não é atendida por %s' % (cuf, host)))
    with trava:
        retorno = resposta(doc, cuf)
    resultado = el(operacao + 'Result', retorno, **({} if embrulhado else {'xmlns': ns_servico}))
    if embrulhado:
        resultado = el(operacao + 'Response', resultado, xmlns=ns_servico)
    cabecalho = el(cab[0].localName, campos(cUF=cuf, versaoDados=texto(cab[0], 'versaoDados')),
                   xmlns=ns_servico) if cab else ''
    return 200, versao, envelope(versao, resultado, cabecalho)


class Certificados:
    """Certificado TLS de cada host pedido no CONNECT, assinado pela CA do run.sh."""

    def __init__(self, pasta_ca):
        self.pasta_ca, self.tmp, self.contextos = pasta_ca, tempfile.mkdtemp(), {}
        self.chave = os.path.join(self.tmp, 'host.key')
        subprocess.run(['openssl', 'genrsa', '-out', self.chave, '2048'], check=True, capture_output=True)

    def contexto(self, host):
        with trava:
            if host not in self.contextos:
                base = os.path.join(self.tmp, host)
                with open(base + '.ext', 'w') as f:
                    f.write('subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\n' % host)
                subprocess.run(['openssl', 'req', '-new', '-key', self.chave, '-subj', '/CN=' + host, '-out', base + '.csr'],
                               check=True, capture_output=True)
                subprocess.run(['openssl', 'x509', '-req', '-in', base + '.csr', '-CA', os.path.join(self.pasta_ca, 'ca.crt'),
                                '-CAkey', os.path.join(self.pasta_ca, 'ca.key'), '-set_serial', str(int.from_bytes(os.urandom(8), 'big')),
                                '-days', '825', '-sha256', '-extfile', base + '.ext', '-out', base + '.crt'],
                               check=True, capture_output=True)
                ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
                ctx.load_cert_chain(base + '.crt', self.chave)
                self.contextos[host] = ctx
            return self.contextos[host]


class Proxy(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_CONNECT(self):
        host = self.path.rsplit(':', 1)[0]
        self.send_response(200, 'Connection Established')
        self.end_headers()
        tls = self.server.certificados.contexto(host).wrap_socket(self.connection, server_side=True)
        Proxy(tls, self.client_address, self.server)
        self.close_connection = True

    def do_POST(self):
        corpo = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        tipo = self.headers.get('Content-Type', '')
        acao = (self.headers.get('SOAPAction') or (re.findall(r'action="?([^";]+)', tipo) or [''])[0]).strip('"')
        try:
            status, versao, resposta = responder_soap(tipo, acao, corpo, self.headers.get('Host', '').split(':')[0])
        except Exception as ex:
            self.send_error(400, 'Pedido SOAP inválido: %s' % ex)
            return
        dados = resposta.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', ('application/soap+xml' if versao == '1.2' else 'text/xml') + '; charset=utf-8')
        self.send_header('Content-Length', str(len(dados)))
        self.end_headers()
        self.wfile.write(dados)

    def log_message(self, formato, *args):
        pass


class Servidor(socketserver.ThreadingMixIn, http.server.HTTPServer):
    daemon_threads = True


if __name__ == '__main__':
    servidor = Servidor(('127.0.0.1', 0), Proxy)
    servidor.certificados = Certificados(sys.argv[1])
    with open(sys.argv[2], 'w') as f:
        f.write(str(servidor.server_address[1]))
    servidor.serve_forever()
